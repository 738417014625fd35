using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the scene from typed commands, one a line, the way a player's finger or the phone would.
/// </summary>
public class Driver
{
    readonly Scene scene;
    readonly TextWriter output;
    UIScreenType shownScreen = UIScreenType.None;

    public Scene Scene { get { return scene; } }

    public Driver(Scene scene, TextWriter output)
    {
        this.scene = scene;
        this.output = output;
    }

    /// <summary>
    /// Runs frames for the given simulated seconds, reporting screen changes.
    /// </summary>
    public void Wait(float seconds)
    {
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * 60));
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    public void Frame()
    {
        Engine.Step();
        ReportScreen();
    }

    void ReportScreen()
    {
        if (UIScreenController.Instance != null && UIScreenController.Instance.CurrentScreenType != shownScreen)
        {
            shownScreen = UIScreenController.Instance.CurrentScreenType;
            output.WriteLine("[screen] " + shownScreen);
        }
    }

    /// <summary>
    /// Echoes and runs one command line.
    /// </summary>
    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        output.WriteLine("> " + line);
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "wait": Wait(Number(rest)); break;
            case "look": Look(); break;
            case "tap": Tap(rest); break;
            case "type": Type(rest); break;
            case "dpad": DPad(rest); break;
            case "swipe": Swipe(rest); break;
            case "touch": Touch(rest); break;
            case "boost": BoostHold(rest == "on"); break;
            case "drag": Drag(rest); break;
            case "pause": Engine.SendApplicationPause(true); Frame(); break;
            case "resume": Engine.SendApplicationPause(false); Frame(); break;
            case "ads": Ads(rest); break;
            case "notify": OneSignal.Deliver(rest); Frame(); break;
            case "press": Press(rest); break;
            default: output.WriteLine("unknown command: " + words[0]); break;
        }
        ReportScreen();
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static Vector2 Direction(string name)
    {
        switch (name)
        {
            case "up": return Vector2.up;
            case "down": return Vector2.down;
            case "left": return Vector2.left;
            case "right": return Vector2.right;
        }
        throw new ArgumentException("direction must be up, down, left or right: " + name);
    }

    #region | LOOK |

    public static string PathOf(Transform t)
    {
        string path = t.name;
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            path = p.name + "/" + path;
        }
        return path;
    }

    /// <summary>
    /// Finds an active object by its path from a root, e.g. Canvas/Menu/shareButton.
    /// </summary>
    public GameObject Find(string path)
    {
        string[] names = path.Split('/');
        Transform current = scene.Roots.Where(r => r != null && r.name == names[0]).Select(r => r.transform).FirstOrDefault();
        for (int i = 1; i < names.Length && current != null; i++)
        {
            Transform next = null;
            for (int c = 0; c < current.childCount; c++)
            {
                if (current.GetChild(c).name == names[i])
                {
                    next = current.GetChild(c);
                    if (next.gameObject.activeInHierarchy)
                    {
                        break;
                    }
                }
            }
            current = next;
        }
        return current == null ? null : current.gameObject;
    }

    void Look()
    {
        output.WriteLine("screen: " + UIScreenController.Instance.CurrentScreenType);
        foreach (GameObject root in scene.Roots)
        {
            if (root != null && root.activeInHierarchy)
            {
                LookAt(root.transform);
            }
        }
        foreach (Character c in scene.Game.characters)
        {
            if (c.Alive)
            {
                Vector2 p = c.Position;
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "snake {0} pos=({1:0.0},{2:0.0}) length={3} score={4} kills={5}{6}",
                    c.name, p.x, p.y, c.TailLength, c.Score, c.killCount, c == scene.Player ? " (player)" : string.Empty));
            }
        }
    }

    void LookAt(Transform t)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        string text = null;
        var input = t.GetComponent<TMP_InputField>();
        var tmp = t.GetComponent<TextMeshProUGUI>();
        var uiText = t.GetComponent<Text>();
        if (input != null)
        {
            text = input.text;
        }
        else if (tmp != null && tmp.enabled)
        {
            text = tmp.text;
        }
        else if (uiText != null && uiText.enabled)
        {
            text = uiText.text;
        }
        if (!string.IsNullOrEmpty(text))
        {
            output.WriteLine("text " + PathOf(t) + ": " + text.Replace("\n", "\\n"));
        }
        var selectable = t.GetComponent<Selectable>();
        if (selectable != null && selectable.Tappable)
        {
            output.WriteLine("button " + PathOf(t));
        }
        for (int i = 0; i < t.childCount; i++)
        {
            LookAt(t.GetChild(i));
        }
    }

    #endregion

    #region | TOUCHES |

    static Vector2 ScreenCentre(RectTransform rect)
    {
        Vector3 p = rect.position;
        return new Vector2(p.x, p.y);
    }

    PointerEventData Pointer(Vector2 position)
    {
        var data = new PointerEventData(EventSystem.current);
        data.pointerId = 0;
        data.position = position;
        data.pressPosition = position;
        return data;
    }

    /// <summary>
    /// Presses a label drawn by the example menus' OnGUI; a label no menu draws is reported.
    /// </summary>
    void Press(string label)
    {
        GUILayout.Press(label);
        Frame();
        if (GUILayout.Missed(label))
        {
            output.WriteLine("nothing to press: " + label);
        }
    }

    /// <summary>
    /// Taps a Button or Toggle at its centre, or at an offset in pixels from it. A point outside
    /// the object's rect misses; a raycast filter on the object is asked next, and a tap it refuses
    /// passes through.
    /// </summary>
    void Tap(string rest)
    {
        string[] words = rest.Split(' ');
        GameObject target = Find(words[0]);
        var selectable = target == null ? null : target.GetComponent<Selectable>();
        if (selectable == null || !selectable.Tappable)
        {
            output.WriteLine("nothing to tap at " + words[0]);
            return;
        }
        var rect = (RectTransform)target.transform;
        Vector2 point = ScreenCentre(rect);
        if (words.Length == 3)
        {
            point += new Vector2(Number(words[1]), Number(words[2]));
        }
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, point, null, out Vector2 local);
        Rect area = rect.rect;
        if (local.x < area.xMin || local.x > area.xMax || local.y < area.yMin || local.y > area.yMax)
        {
            output.WriteLine("nothing to tap at " + words[0]);
            return;
        }
        var filter = target.GetComponent<ICanvasRaycastFilter>();
        if (filter != null && !filter.IsRaycastLocationValid(point, null))
        {
            output.WriteLine("tap passed through " + words[0]);
            Frame();
            return;
        }
        if (selectable is Button button)
        {
            button.Press();
        }
        else if (selectable is Toggle toggle)
        {
            toggle.Press();
        }
        Frame();
    }

    void Type(string rest)
    {
        string[] words = rest.Split(' ', 2);
        GameObject target = Find(words[0]);
        var input = target == null ? null : target.GetComponent<TMP_InputField>();
        if (input == null)
        {
            output.WriteLine("nothing to type into at " + words[0]);
            return;
        }
        input.Type(words.Length > 1 ? words[1] : string.Empty);
        Frame();
    }

    /// <summary>
    /// Touches the active pad's on-screen centre, moves toward the side, lifts.
    /// </summary>
    void DPad(string rest)
    {
        Vector2 direction = Direction(rest);
        GameObject holder = new[] { scene.Screens.gameScreen.dpadLeft, scene.Screens.gameScreen.dpadRight, scene.Screens.gameScreen.dpadDynamic }
            .FirstOrDefault(h => h.activeInHierarchy);
        if (holder == null)
        {
            output.WriteLine("no pad on screen");
            return;
        }
        var dynamicPad = holder.GetComponent<DynamicJoystickDPad>();
        if (dynamicPad != null)
        {
            dynamicPad.OnPointerDown(Pointer(new Vector2(480, 540)));
            Frame();
        }
        var pad = holder.GetComponentInChildren<JoystickDPad>();
        var centre = (Vector2)typeof(JoystickDPad).GetField("centerPos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pad);
        var data = Pointer(centre);
        pad.OnPointerEnter(data);
        data.dragging = true;
        data.position = centre + direction * 150;
        pad.OnDrag(data);
        Frame();
        pad.OnEndDrag(data);
        Frame();
    }

    void Swipe(string rest)
    {
        Vector2 start = new Vector2(960, 540);
        Vector2 end = start + Direction(rest) * 300;
        Input.Press(start);
        Frame();
        Input.Move((start + end) / 2);
        Frame();
        Input.Release(end);
        Frame();
    }

    void Touch(string rest)
    {
        string[] words = rest.Split(' ');
        var value = new Vector2(Number(words[0]), Number(words[1]));
        scene.TouchPad.PressDown();
        Frame();
        scene.TouchPad.ChangeValue(value);
        Frame();
        scene.TouchPad.PressUp();
        Frame();
    }

    void BoostHold(bool on)
    {
        var data = Pointer(ScreenCentre((RectTransform)scene.Boost.transform));
        if (on)
        {
            scene.Boost.OnPointerEnter(data);
        }
        else
        {
            scene.Boost.OnPointerExit(data);
        }
        Frame();
    }

    /// <summary>
    /// Drags a drag handler by dx pixels in ten moves, one a frame.
    /// </summary>
    void Drag(string rest)
    {
        string[] words = rest.Split(' ');
        GameObject target = Find(words[0]);
        if (target == null)
        {
            output.WriteLine("nothing to drag at " + words[0]);
            return;
        }
        float dx = Number(words[1]);
        var rect = (RectTransform)target.transform;
        var data = Pointer(ScreenCentre(rect));
        data.dragging = true;
        foreach (var handler in target.GetComponents<IBeginDragHandler>())
        {
            handler.OnBeginDrag(data);
        }
        for (int i = 0; i < 10; i++)
        {
            data.delta = new Vector2(dx / 10, 0);
            data.position += data.delta;
            foreach (var handler in target.GetComponents<IDragHandler>())
            {
                handler.OnDrag(data);
            }
            Frame();
        }
        foreach (var handler in target.GetComponents<IEndDragHandler>())
        {
            handler.OnEndDrag(data);
        }
        Frame();
    }

    void Ads(string rest)
    {
        switch (rest)
        {
            case "fill": FyberPlugin.Fyber.Fill = true; break;
            case "nofill": FyberPlugin.Fyber.Fill = false; break;
            case "finish": FyberPlugin.Fyber.Finish = true; break;
            case "abort": FyberPlugin.Fyber.Finish = false; break;
            default: output.WriteLine("ads fill, nofill, finish or abort"); break;
        }
    }

    #endregion
}
