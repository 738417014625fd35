// Stand-in for Rewired's on-screen touch pad control (Rewired.ComponentControls.TouchPad): it raises
// press-down, value-changed (the finger's movement) and press-up events, which the host drives with
// PressDown, ChangeValue and PressUp while the pad is active and enabled.
using System;
using UnityEngine;

namespace Rewired.ComponentControls
{
    public class TouchPad : MonoBehaviour
    {
        public event Action PressDownEvent;
        public event Action<Vector2> ValueChangedEvent;
        public event Action PressUpEvent;

        bool pressed;

        bool Live { get { return enabled && gameObject.activeInHierarchy; } }

        /// <summary>Host: a finger touches the pad.</summary>
        public void PressDown()
        {
            if (!Live || pressed) return;
            pressed = true;
            if (PressDownEvent != null) PressDownEvent();
        }

        /// <summary>Host: the finger on the pad moves by delta (screen pixels).</summary>
        public void ChangeValue(Vector2 delta)
        {
            if (!Live || !pressed) return;
            if (ValueChangedEvent != null) ValueChangedEvent(delta);
        }

        /// <summary>Host: the finger lifts; the value goes back to zero.</summary>
        public void PressUp()
        {
            if (!pressed) return;
            pressed = false;
            if (ValueChangedEvent != null) ValueChangedEvent(Vector2.zero);
            if (PressUpEvent != null) PressUpEvent();
        }

        void OnDisable()
        {
            PressUp();
        }
    }
}
