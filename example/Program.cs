/*
 * Drives the engine from standard input. Main pins the culture to invariant, then Start resets
 * EngineLoop, loads the scene and runs half a second of frames. Each input line goes to Run, which
 * splits it into words, dispatches on the first and, after any command that acts, advances one
 * frame. Commands that touch UI find objects by hierarchy path with GameObject.Find and reach
 * behaviours through reflection, as a button or event trigger would; Set goes through control
 * values so wired change events fire. Look reports the open screen and the visible texts, and bad
 * input comes back as a message rather than ending the session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part of running the game: builds the scene, runs frames of 1/60 s and takes typed
/// commands, one a line (see the README).
/// </summary>
public static class Program
{
    /// <summary>
    /// Each frame advances the engine by about 0.0167 s; Wait turns seconds into a count of these
    /// frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        // Setting both the default for new threads and the current thread's culture makes parsing
        // and formatting the same on every machine, so "0.5" reads as one half even where the
        // local decimal separator is a comma.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        string line;
        // ReadLine returns null at the end of input, which ends the loop just as "quit" does.
        while ((line = Console.ReadLine()) != null)
        {
            // "quit" is matched after trimming, so surrounding spaces still stop the loop; Run
            // itself has no such command.
            if (line.Trim() == "quit") break;
            string output = Run(line);
            // Commands that print nothing return an empty string, and nothing is written for them.
            if (output.Length > 0) Console.Write(output);
        }
        return 0;
    }

    /// <summary>A fresh engine with the game's first scene, run until the login has had its time;
    /// setup runs on the fresh engine before the scene loads.</summary>
    public static void Start(Action setup = null)
    {
        // Reset comes before setup so that setup works on the fresh engine, and setup comes before
        // Load so its changes are in place when the scene is built.
        EngineLoop.Reset();
        if (setup != null) setup();
        Scene.Load();
        // Half a second is Math.Round(0.5 / (1/60)) = 30 frames.
        Wait(0.5f);
    }

    public static void Frame()
    {
        EngineLoop.RunFrame(FrameTime);
    }

    public static void Wait(float seconds)
    {
        // Rounding picks the nearest frame count, e.g. 0.1 s gives 6 frames; Math.Max makes zero
        // or negative times still run one frame.
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames; i++) Frame();
    }

    /// <summary>Runs one command; returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] words = Split(line);
        // An empty line or one of only spaces splits into no words and does nothing, not even a
        // frame.
        if (words.Length == 0) return "";
        try
        {
            // A missing word makes words[n] throw IndexOutOfRangeException, which the catch below
            // reports as a bad command.
            switch (words[0])
            {
                case "click":
                    // A click under a CanvasGroup that blocks it is refused before any method
                    // runs; the optional fourth word becomes the argument, and without it a
                    // parameterless method is chosen.
                    if (Unreachable(words[1])) return Refusal(words[1]);
                    Call(words[1], words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "drag":
                    if (Unreachable(words[1])) return Refusal(words[1]);
                    // A drag hands the method a PointerEventData holding only a delta, which
                    // Convert passes on unchanged when the parameter takes that type.
                    Call(words[1], words[2], new PointerEventData { delta = new Vector2(F(words[3]), F(words[4])) });
                    break;
                case "scroll":
                    if (Unreachable(words[1])) return Refusal(words[1]);
                    // A scroll sets only the vertical part of the scroll delta.
                    Call(words[1], words[2], new PointerEventData { scrollDelta = new Vector2(0f, F(words[3])) });
                    break;
                case "set":
                    // set is not checked with Unreachable, so it changes controls even on screens
                    // that take no clicks.
                    Set(words[1], words[2]);
                    break;
                case "key":
                    // Key accepts a KeyCode name or its number.
                    Input.Press(Key(words[1]));
                    break;
                case "hold":
                    Input.Hold(Key(words[1]));
                    break;
                case "release":
                    Input.Release(Key(words[1]));
                    break;
                case "mouse":
                    Input.SetAxis("Mouse X", F(words[1]));
                    Input.SetAxis("Mouse Y", F(words[2]));
                    break;
                case "wheel":
                    Input.SetAxis("Mouse ScrollWheel", F(words[1]));
                    break;
                case "wait":
                    // wait runs its own frames and returns early, so it skips the extra frame at
                    // the end of Run.
                    Wait(F(words[1]));
                    return "";
                case "look":
                    // look also returns before the frame, so it reports the state without
                    // advancing it.
                    return Look();
                default:
                    return "unknown command: " + words[0] + "\n";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Only parse, index and argument errors become a message: Enum.Parse throws
            // ArgumentException for an unknown key name, and Call and Set throw it for a missing
            // object, method or control.
            return "bad command: " + line + " (" + e.Message + ")\n";
        }
        // Every acting command is followed by one frame, so its effects are processed before the
        // next line is read.
        Frame();
        return "";
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static KeyCode Key(string s)
    {
        int n;
        // A number is cast directly, so "323" and a name both work; a number is cast whether or
        // not it names a defined key.
        if (int.TryParse(s, out n)) return (KeyCode)n;
        // Names match case-insensitively, e.g. "space" or "Space".
        return (KeyCode)Enum.Parse(typeof(KeyCode), s, true);
    }

    /// <summary>Words split on spaces; "double quotes" keep spaces inside one word.</summary>
    static string[] Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line.Trim())
        {
            // A quote toggles quoting and is dropped from the word; it also sets any, so a bare ""
            // gives one empty word rather than none.
            if (c == '"') { quoted = !quoted; any = true; continue; }
            if (c == ' ' && !quoted)
            {
                // A run of spaces adds no empty words because any is false after the first space;
                // "a  b" gives ["a", "b"].
                if (any) words.Add(word.ToString());
                word.Clear();
                any = false;
                continue;
            }
            word.Append(c);
            any = true;
        }
        // An unclosed quote runs to the end of the line, spaces included.
        if (any) words.Add(word.ToString());
        return words.ToArray();
    }

    /// <summary>Under a CanvasGroup that blocks no raycasts or is not interactable, which the event
    /// system sends no pointer event through.</summary>
    static bool Unreachable(string path)
    {
        // A missing object counts as reachable here, so Call reports it as missing instead.
        GameObject go = GameObject.Find(path);
        // The walk starts at the object itself and goes up to the root, so a blocking group on any
        // ancestor refuses the click.
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && (!g.blocksRaycasts || !g.interactable)) return true;
        }
        return false;
    }

    static string Refusal(string path) { return "refused: " + path + " is on a screen that takes no clicks\n"; }

    /// <summary>What a UI button or event trigger does: calls that public method on the object's
    /// behaviours, with the argument converted to its parameter's type.</summary>
    public static void Call(string path, string method, object argument)
    {
        GameObject go = GameObject.Find(path);
        // GameObject.Find returns only active objects, so a path under an inactive parent fails
        // here too.
        if (go == null) throw new ArgumentException("no active object " + path);
        bool called = false;
        // Passing true also returns behaviours on inactive children, but the next check keeps only
        // those on the object itself.
        foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (b.gameObject != go) continue;
            foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != method) continue;
                ParameterInfo[] ps = m.GetParameters();
                // The argument selects the overload: a null argument matches only parameterless
                // methods, anything else only methods with one parameter.
                if (ps.Length != (argument == null ? 0 : 1)) continue;
                object[] values = ps.Length == 0 ? null : new object[] { Convert(argument, ps[0].ParameterType) };
                // An exception thrown inside the called method is recorded in
                // EngineLoop.exceptions and logged instead of ending the command, and the call
                // still counts as made.
                try { m.Invoke(b, values); }
                catch (TargetInvocationException e) { EngineLoop.exceptions.Add(e.InnerException); Debug.Log("Exception: " + e.InnerException); }
                called = true;
                // Only the first matching method of each behaviour is called, but every behaviour
                // on the object that has one is called.
                break;
            }
        }
        // Throws only when no behaviour on the object had a matching public method.
        if (!called) throw new ArgumentException("no public method " + method + " on " + path);
    }

    /// <summary>What the player's mouse does to a slider, toggle, input field or dropdown: sets its
    /// value, whose change event runs the handler that the scene wires to it.</summary>
    static void Set(string path, string value)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) throw new ArgumentException("no active object " + path);
        // The first control type found wins: a slider takes a float, a toggle "true" or "false" in
        // any case, an input field the raw text, a dropdown an option index.
        if (go.GetComponent<Slider>() != null) go.GetComponent<Slider>().value = F(value);
        else if (go.GetComponent<Toggle>() != null) go.GetComponent<Toggle>().isOn = bool.Parse(value);
        else if (go.GetComponent<InputField>() != null) go.GetComponent<InputField>().text = value;
        else if (go.GetComponent<Dropdown>() != null) go.GetComponent<Dropdown>().value = int.Parse(value);
        else throw new ArgumentException(path + " is not a control");
    }

    static object Convert(object argument, Type type)
    {
        // An argument already of the parameter's type, such as a PointerEventData, passes through;
        // otherwise it is the command's string, parsed for int, float and bool and given as it is
        // for any other type.
        if (type.IsInstanceOfType(argument)) return argument;
        string s = (string)argument;
        if (type == typeof(int)) return int.Parse(s);
        if (type == typeof(float)) return F(s);
        if (type == typeof(bool)) return bool.Parse(s);
        return s;
    }

    /// <summary>The open screen and the visible texts under MenuCanvas with their paths.</summary>
    public static string Look()
    {
        StringBuilder sb = new StringBuilder();
        // Before the Manager has set up its menu manager the screen reads "(none)".
        GameObject screen = Manager.menuManager != null ? Manager.menuManager.GetCurrentScreen() : null;
        sb.Append("screen: ").Append(screen != null ? screen.name : "(none)").Append('\n');
        GameObject canvas = GameObject.Find("MenuCanvas");
        // Until the game scene has built MenuCanvas, the output ends with "(loading)" and lists no
        // texts.
        if (canvas == null) return sb.Append("(loading)\n").ToString();
        // Without the true argument, texts on inactive objects are not returned.
        foreach (Text t in canvas.GetComponentsInChildren<Text>())
        {
            // A text is listed only if it is enabled, not fully transparent, not empty and not
            // hidden by position, fading or scale.
            if (!t.enabled || t.color.a <= 0f || string.IsNullOrEmpty(t.text) || Hidden(t.transform)) continue;
            sb.Append(Path(t.transform)).Append(": ").Append(t.text).Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>Off the screen, or under a faded-out CanvasGroup or a zero scale.</summary>
    static bool Hidden(Transform t)
    {
        Vector3 p = t.position;
        // The world position is compared with the screen in pixels, which fits the screen-space
        // canvas built in Scene; a text left of x = 0 or above the screen height counts as off
        // screen.
        if (p.x < 0f || p.y < 0f || p.x > UnityEngine.Screen.width || p.y > UnityEngine.Screen.height) return true;
        // The walk includes the text itself: any fully faded group or zero x or y scale on the way
        // up hides it.
        for (; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.alpha <= 0f) return true;
            if (t.localScale.x == 0f || t.localScale.y == 0f) return true;
        }
        return false;
    }

    static string Path(Transform t)
    {
        string p = t.name;
        // Names are joined root first with slashes, e.g. "MenuCanvas/InGameMenu/Button_Quit/Text",
        // the path form the other commands pass to GameObject.Find.
        for (t = t.parent; t != null; t = t.parent) p = t.name + "/" + p;
        return p;
    }
}
