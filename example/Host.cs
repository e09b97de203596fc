// The host's part: turns typed commands into the phone's touches, tilts and keys, runs the frames at the
// game's frame rate on the engine stand-in's clock, and prints the screen as text.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Returned for an unknown command and for a command whose arguments fail to parse, so a bad
    /// line prints the usage instead of ending the loop.
    /// </summary>
    public const string HELP = "commands: tap [NAME] | hold [NAME] | release | tilt X | key NAME | set NAME VALUE | drag NAME DY | wait SECONDS | show | quit\n";

    /// <summary>Registers the levels and prefabs, loads "Menu" and runs its first frame.</summary>
    public static void Start()
    {
        // Levels must be registered before LoadLevel builds "Menu" at once; the frame after it
        // lets the new objects run once before any command is read.
        Levels.Register();
        Application.LoadLevel("Menu");
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Frame();
    }

    /// <summary>Runs one command; returns what to print, or null on quit.</summary>
    public static string Run(string line)
    {
        // At most three pieces, so in "set NAME VALUE" the value keeps its inner spaces.
        string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line prints nothing and runs no frame.
        if (w.Length == 0) return string.Empty;
        string arg = w.Length > 1 ? w[1] : null;
        try
        {
            switch (w[0])
            {
                case "tap": return Tap(arg);
                case "hold": return Hold(arg);
                case "release": Input.EndTouch(); Frames(1); return string.Empty;
                // "tilt 0.5" puts (0, -0.5, 0) on the accelerometer.
                case "tilt": Input.acceleration = new Vector3(0, -Number(arg), 0); Frames(1); return string.Empty;
                // Key names match KeyCode in any case ("escape" works); the key counts as down for
                // this one frame only.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(1); return string.Empty;
                case "set": return Set(arg, w.Length > 2 ? w[2] : string.Empty);
                case "drag": return Drag(arg, Number(w[2]));
                // Seconds become frames at the target frame rate, or 30 when none is set: "wait
                // 1.5" at 30 runs 45 frames, and "wait 0.01" rounds to 0 and runs none.
                case "wait": Frames((int)Math.Round(Number(arg) * (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30))); return string.Empty;
                case "show": return Show();
                case "quit": return null;
                default: return HELP;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is NullReferenceException)
        {
            return HELP;
        }
    }

    private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Scans the found objects from the end, so among several components of type T with that name,
    /// the one latest in the array wins; null when none matches.
    /// </summary>
    private static T Find<T>(string name, Predicate<T> ok = null) where T : Component
    {
        UnityEngine.Object[] all = UnityEngine.Object.FindObjectsOfType(typeof(T));
        for (int i = all.Length - 1; i >= 0; i--)
        {
            T c = (T)all[i];
            if (c.name == name && (ok == null || ok(c))) return c;
        }
        return null;
    }

    /// <summary>An active button whose collider takes touches (a confirm dialog turns its parent's off).</summary>
    private static UIButton Button(string name)
    {
        return Find<UIButton>(name, b => b.GetComponent<BoxCollider>() != null && b.GetComponent<BoxCollider>().enabled);
    }

    private static Vector2 Touch(UIButton button)
    {
        // Sets UICamera.currentCamera as a side effect, taking it from the button's root or, with
        // no button, from /UIRoot; without a button or camera the point is half of Screen.width
        // and half of Screen.height.
        GameObject root = button == null ? GameObject.Find("/UIRoot") : button.transform.root.gameObject;
        UICamera.currentCamera = root == null ? null : root.GetComponentInChildren<Camera>();
        if (button == null || UICamera.currentCamera == null) return new Vector2(Screen.width / 2f, Screen.height / 2f);
        return UICamera.currentCamera.WorldToScreenPoint(button.transform.position);
    }

    private static string Tap(string name)
    {
        UIButton button = name == null ? null : Button(name);
        if (name != null && button == null) return "no button " + name + "\n";
        // The first frame sees the finger go down and the second sees the lift; lastHit is set
        // before the click so a handler reading UICamera.lastHit gets this button.
        Input.BeginTouch(Touch(button));
        Frames(1);
        Input.EndTouch();
        if (button != null)
        {
            UICamera.lastHit = new RaycastHit { collider = button.GetComponent<BoxCollider>(), point = button.transform.position };
            Click(button.transform);
        }
        Frames(1);
        return string.Empty;
    }

    /// <summary>The message that the button sends in the scene, to the nearest holder: OnBtnClick for a confirm dialog, else OnClick.</summary>
    private static void Click(Transform button)
    {
        // Checks each object from the button up through its parents, trying OnBtnClick before
        // OnClick on every component, and counts a method only if the component's class or a base
        // below MonoBehaviour declares it. The first match is sent to the whole object and ends
        // the search, so at most one message goes out.
        for (Transform t = button; t != null; t = t.parent)
        {
            foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
            {
                foreach (string message in new[] { "OnBtnClick", "OnClick" })
                {
                    for (Type type = mb.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                    {
                        if (type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) == null) continue;
                        t.gameObject.SendMessage(message);
                        return;
                    }
                }
            }
        }
    }

    private static string Hold(string name)
    {
        UIButton button = name == null ? null : Button(name);
        if (name != null && button == null) return "no button " + name + "\n";
        // The touch stays down across later commands until "release"; another hold replaces it.
        Input.BeginTouch(Touch(button));
        Frames(1);
        return string.Empty;
    }

    private static string Set(string name, string value)
    {
        // A slider wins over a checkbox, and a checkbox over an input, when they share the name.
        UISlider slider = Find<UISlider>(name);
        UICheckbox checkbox = Find<UICheckbox>(name);
        UIInput input = Find<UIInput>(name);
        if (slider != null)
        {
            slider.sliderValue = Number(value);
            if (slider.eventReceiver != null) slider.eventReceiver.SendMessage(slider.functionName);
        }
        else if (checkbox != null)
        {
            // Only "true", "1" and "on" check the box; any other value, even an empty one,
            // unchecks it.
            checkbox.isChecked = value == "true" || value == "1" || value == "on";
            if (checkbox.eventReceiver != null) checkbox.eventReceiver.SendMessage(checkbox.functionName);
        }
        else if (input != null)
        {
            if (input.eventReceiver != null) input.eventReceiver.SendMessage(input.functionName);
            input.text = value;
        }
        else return "no field " + name + "\n";
        Frames(1);
        return string.Empty;
    }

    private static string Drag(string name, float dy)
    {
        IceScrollPanel panel = Find<IceScrollPanel>(name);
        // The start point comes through Camera.main, not the UI camera that Touch uses.
        if (panel == null || Camera.main == null) return "no scroll panel " + name + "\n";
        Vector2 start = Camera.main.WorldToScreenPoint(panel.transform.position);
        Input.BeginTouch(start);
        Frames(1);
        // Five equal steps of one frame each: dy = 100 gives offsets 20, 40, 60, 80, 100, and with
        // the down and up frames the drag lasts seven frames.
        for (int i = 1; i <= 5; i++)
        {
            Input.MoveTouch(start + new Vector2(0, dy * i / 5f));
            Frames(1);
        }
        Input.EndTouch();
        Frames(1);
        return string.Empty;
    }

    public static string Path(Transform t)
    {
        // Joins names from the root down, as in "UIRoot/Panel/Label".
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    /// <summary>The screen as text: each active label in view with its path and text, then the active buttons.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("--- " + Application.loadedLevelName + " at " + Time.time.ToString("F1", CultureInfo.InvariantCulture) + " s ---");
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
            if (InClip(label.transform)) sb.AppendLine(Path(label.transform) + ": " + label.text);
        sb.Append("buttons:");
        foreach (UIButton button in UnityEngine.Object.FindObjectsOfType(typeof(UIButton)))
            if (button.GetComponent<BoxCollider>().enabled) sb.Append(" " + button.name);
        sb.AppendLine();
        return sb.ToString();
    }

    /// <summary>False for a label that a clipping panel above it cuts off, as a list's rows scrolled out of view
    /// (a row hangs below its point, so one on the clip's bottom edge lies outside).</summary>
    private static bool InClip(Transform t)
    {
        // Only the nearest ancestor panel with a non-zero clip height decides; a label with no
        // such panel counts as in view.
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            UIPanel panel = p.GetComponent<UIPanel>();
            if (panel == null || panel.clipRange.w == 0) continue;
            float x = t.position.x - p.position.x - panel.clipRange.x, y = t.position.y - p.position.y - panel.clipRange.y;
            // clipRange holds the clip centre's offset in x and y and its width and height in z
            // and w: with (0, 0, 200, 100) and the panel at the origin, a label at y = 50 is in
            // and one at y = -50 is out, while x must lie within ±100.
            return Math.Abs(x) <= panel.clipRange.z / 2 && y <= panel.clipRange.w / 2 && y > -panel.clipRange.w / 2;
        }
        return true;
    }
}
