// Stand-in for the Unity engine's UI: UnityEvent, Graphic/Image/RawImage/Text, Selectable/Button/Toggle/
// ToggleGroup/Slider, CanvasGroup, CanvasScaler, ICanvasRaycastFilter and RectTransformUtility.
// Host side: Button.Press() and Toggle.Press() act like a tap (only when active and interactable).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners only; not [Serializable], so Instantiate gives a copy its own empty event.</summary>
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>Group settings for a UI subtree: alpha, interactable, blocksRaycasts.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        /// <summary>True when no enabled CanvasGroup on t or its parents turns the given switch off.</summary>
        internal static bool Allows(Transform t, bool raycasts)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !(raycasts ? g.blocksRaycasts : g.interactable)) return false;
            return true;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Inverse of the world position mapping: the point relative to the rect's pivot, in its
        /// own units (screen-space UI, so the camera is not used).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x == 0 ? 0 : (screenPoint.x - p.x) / s.x, s.y == 0 ? 0 : (screenPoint.y - p.y) / s.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        Graphic target;
        public bool interactable = true;

        /// <summary>Defaults to the Graphic on the same object, as the editor sets it up.</summary>
        public Graphic targetGraphic { get { return target != null ? target : (target = GetComponent<Graphic>()); } set { target = value; } }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        /// <summary>interactable, and no parent CanvasGroup turns interaction off.</summary>
        public bool IsInteractable() => interactable && CanvasGroup.Allows(transform, false);

        /// <summary>Host: whether a tap reaches this control: active, enabled, interactable, not behind a
        /// group that lets raycasts through.</summary>
        public bool Tappable => isActiveAndEnabled && IsInteractable() && CanvasGroup.Allows(transform, true);
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Host: a tap. Invokes onClick when tappable; returns whether it did.</summary>
        public bool Press()
        {
            if (!Tappable) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup grp;

        public ToggleGroup group
        {
            get { return grp; }
            set { grp?.UnregisterToggle(this); grp = value; value?.RegisterToggle(this); }
        }

        /// <summary>A change fires onValueChanged; turning on makes the group switch the others off first.</summary>
        public new bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (on && grp != null) grp.TurnOthersOff(this);
                onValueChanged.Invoke(on);
            }
        }

        /// <summary>Host: a tap. Flips the toggle (an on toggle in a group stays on); returns whether
        /// the tap reached it.</summary>
        public bool Press()
        {
            if (!Tappable) return false;
            if (!(on && grp != null)) isOn = !on;
            return true;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        internal void TurnOthersOff(Toggle keep)
        {
            foreach (var t in toggles.ToArray()) if (t != keep) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
