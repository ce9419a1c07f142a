/*
 * Drives the game from a text console, with no player at the screen. Main points PlayerPrefs at a
 * file, builds the scene through SceneBuilder and runs one frame. It then splits each input line
 * with Tokens and dispatches it through Run. Run reaches scene components by reflection (Target
 * picks the object, Convert parses arguments), simulates input and steps Engine at 1/60 s per
 * frame, fires EventTrigger entries or collision messages, or prints the active hierarchy. Each
 * line's exception is caught and printed, so a bad command leaves the session running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// The start: builds the scene, then reads commands, one a line, from standard input until its end,
/// `quit` or Application.Quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Must come before SceneBuilder.Build, whose Engine.Reset reloads PlayerPrefs from this
        // path; without GAME_PREFS it is player.prefs resolved against the working directory.
        PlayerPrefs.path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_PREFS") ?? "player.prefs");
        SceneBuilder.Build();
        // The player's first frame: GameState.Start opens the main menu before the first tap.
        Engine.Frame();

        string line;
        // quitRequested is tested before the next read, so a command that calls Application.Quit
        // ends the loop without waiting for more input.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit") break;
            // Blank lines and lines starting with # are skipped; any other trimmed line yields at
            // least one token, so Run can read a[0].
            if (line.Length == 0 || line.StartsWith("#")) continue;
            try { Run(Tokens(line)); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                // Exceptions from methods run through reflection arrive wrapped in
                // TargetInvocationException and are unwrapped first, so the game's own exception
                // is named. A HostError gets no type prefix, and newlines are flattened to keep
                // each error on one output line.
                Console.WriteLine("error: " + (e is HostError ? "" : e.GetType().Name + ": ") + e.Message.Replace("\n", " "));
            }
        }
        Engine.Quit();
    }

    static void Run(List<string> a)
    {
        switch (a[0])
        {
            case "call":
                {
                    Need(a, 2, "call [Object/]Component.Method args…");
                    (object c, string member) = Target(a[1]);
                    var args = a.Skip(2).ToArray();
                    // Candidates match by name and exact argument count; static methods are
                    // included and invoked with a null target below.
                    var methods = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                        .Where(m => m.Name == member && m.GetParameters().Length == args.Length).ToList();
                    if (methods.Count == 0) throw new HostError("no public method " + c.GetType().Name + "." + member + " with " + args.Length + " argument(s)");
                    foreach (MethodInfo m in methods)
                    {
                        object[] values;
                        // Overloads are tried in GetMethods order, and a conversion failure moves
                        // on to the next; only the last one lets its HostError escape. For
                        // example, with Foo(int) and Foo(string) and the argument abc, the int
                        // parse fails and the string overload runs. Exceptions thrown by Invoke
                        // itself are not retried.
                        try { values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray(); }
                        catch (HostError) when (m != methods[methods.Count - 1]) { continue; }
                        object result = m.Invoke(m.IsStatic ? null : c, values);
                        // Void methods print nothing, and a null result prints null.
                        if (m.ReturnType != typeof(void)) Console.WriteLine("=> " + (result ?? "null"));
                        return;
                    }
                    return;
                }
            case "set":
                {
                    Need(a, 3, "set [Object/]Component.field value");
                    (object c, string member) = Target(a[1]);
                    const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
                    // A field wins over a property of the same name; a property without a setter
                    // falls through to the error.
                    if (c.GetType().GetField(member, flags) is FieldInfo f) f.SetValue(f.IsStatic ? null : c, Convert(a[2], f.FieldType));
                    else if (c.GetType().GetProperty(member, flags) is PropertyInfo p && p.CanWrite) p.SetValue(c, Convert(a[2], p.PropertyType));
                    else throw new HostError("no public field or property " + c.GetType().Name + "." + member);
                    return;
                }
            case "frames":
                {
                    Need(a, 2, "frames N");
                    // N of zero or less runs no frames.
                    int n = (int)Convert(a[1], typeof(int));
                    for (int i = 0; i < n; i++) Engine.Frame(1f / 60f);
                    return;
                }
            case "mouse":
                {
                    Need(a, 4, "mouse down|move|up X Y");
                    if (a[1] != "down" && a[1] != "move" && a[1] != "up") throw new HostError("mouse takes down, move or up");
                    // Button 0 is pressed or released except on move, and a frame then runs so the
                    // game sees the new state.
                    Engine.SetMouse((float)Convert(a[2], typeof(float)), (float)Convert(a[3], typeof(float)));
                    if (a[1] != "move") Engine.SetMouseButton(0, a[1] == "down");
                    Engine.Frame(1f / 60f);
                    return;
                }
            case "key":
                Need(a, 2, "key NAME");
                // Enum.Parse is case-insensitive here, so key space and key Space both give
                // KeyCode.Space.
                Engine.PressKey((KeyCode)Convert(a[1], typeof(KeyCode)));
                Engine.Frame(1f / 60f);
                return;
            case "press":
            case "release":
                {
                    Need(a, 2, a[0] + " Object");
                    GameObject go = FindObject(a[1]);
                    EventTrigger trigger = go.GetComponent<EventTrigger>();
                    if (trigger == null) throw new HostError(a[1] + " has no EventTrigger");
                    EventTriggerType type = a[0] == "press" ? EventTriggerType.PointerDown : EventTriggerType.PointerUp;
                    // Matching entries are copied before their callbacks run, so a callback that
                    // edits the trigger list cannot break the loop; each callback gets a fresh
                    // PointerEventData.
                    foreach (EventTrigger.Entry e in trigger.triggers.Where(e => e.eventID == type).ToList())
                        e.callback.Invoke(new PointerEventData(EventSystem.current));
                    return;
                }
            case "collide":
                Need(a, 3, "collide Object IMPULSE");
                // SendMessage reaches every component on the object; the collision carries only an
                // upward impulse of the given size.
                FindObject(a[1]).SendMessage("OnCollisionEnter", new Collision { impulse = new Vector3(0, (float)Convert(a[2], typeof(float)), 0) });
                return;
            case "screen":
                Console.WriteLine("state: " + GameState.currentGameState);
                foreach (GameObject root in Engine.RootObjects.ToArray()) Print(root, 0);
                return;
            default:
                throw new HostError("unknown command " + a[0] + " (call, set, frames, mouse, key, press, release, collide, screen, quit)");
        }
    }

    static void Need(List<string> a, int count, string usage)
    {
        // Only a minimum is checked; extra tokens are ignored.
        if (a.Count < count) throw new HostError("usage: " + usage);
    }

    // "[Object/]Component.Member" -> the component and the member name; fields may stand between them,
    // e.g. GameState.rewardedPlacement.Ready, and the last member then belongs to the innermost field.
    static (object, string) Target(string spec)
    {
        int slash = spec.IndexOf('/');
        string objectName = slash >= 0 ? spec.Substring(0, slash) : null;
        // Without a slash, IndexOf gives -1 and Substring(0) keeps the whole spec;
        // Canvas/GameUI.notificationText gives object Canvas and parts GameUI and
        // notificationText.
        string[] parts = spec.Substring(slash + 1).Split('.');
        if (parts.Length < 2 || parts.Any(p => p.Length == 0)) throw new HostError("expected [Object/]Component.Member, got " + spec);
        // The longest leading name that is a component type: a type's namespace holds dots too.
        for (int k = parts.Length - 1; k > 0; k--)
        {
            // For GameState.rewardedPlacement.Ready, k=2 tries GameState.rewardedPlacement as a
            // type and fails; k=1 finds GameState, then walks the field rewardedPlacement and
            // returns Ready as the member.
            string typeName = string.Join(".", parts.Take(k));
            Type type = SceneBuilder.GameType(typeName)
                ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            if (type == null || !typeof(Component).IsAssignableFrom(type)) continue;
            Component c = objectName != null ? FindObject(objectName).GetComponent(type)
                : SceneBuilder.All().Select(go => go.GetComponent(type)).FirstOrDefault(x => x != null);
            if (c == null) throw new HostError("no " + typeName + (objectName != null ? " on " + objectName : " in the scene"));
            object target = c;
            foreach (string field in parts.Skip(k).Take(parts.Length - k - 1))
                target = target.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance)?.GetValue(target)
                    ?? throw new HostError("no field " + field + " set on " + target.GetType().Name);
            return (target, parts[parts.Length - 1]);
        }
        throw new HostError("no component type " + string.Join(".", parts.Take(parts.Length - 1)));
    }

    static GameObject FindObject(string name) => SceneBuilder.Find(name) ?? throw new HostError("no object " + name);

    static object Convert(string s, Type t)
    {
        try
        {
            // Numbers parse with the invariant culture, so 0.5 reads the same in every locale;
            // bool.Parse takes true or false in any case.
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t == typeof(int) || t == typeof(float) || t == typeof(double) || t == typeof(long))
                return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            // A wrapper such as ObscuredInt: through its implicit conversion from int, float or string.
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType is Type from
                    && (from == typeof(int) || from == typeof(float) || from == typeof(string)))
                    return m.Invoke(null, new[] { Convert(s, from) });
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
            // Only parse failures are reworded; other exceptions pass through unchanged.
            throw new HostError("cannot read '" + s + "' as " + t.Name);
        }
        // Reached for a type with no route at all, such as a struct without a suitable implicit
        // conversion.
        throw new HostError("cannot pass a " + t.Name + " from the console");
    }

    // Splits on spaces; double quotes group words into one argument.
    static List<string> Tokens(string line)
    {
        var tokens = new List<string>();
        var current = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char ch in line)
        {
            // A quote toggles grouping and marks a token as present, so "" gives an empty argument
            // and a"b c" gives one argument, ab c; runs of unquoted spaces give no empty tokens.
            if (ch == '"') { quoted = !quoted; any = true; }
            else if (ch == ' ' && !quoted) { if (any) tokens.Add(current.ToString()); current.Clear(); any = false; }
            else { current.Append(ch); any = true; }
        }
        if (any) tokens.Add(current.ToString());
        return tokens;
    }

    // One line per active object: name, then its text, image and toggle state.
    static void Print(GameObject go, int depth)
    {
        // Returning on an inactive object also skips its whole subtree.
        if (go == null || !go.activeSelf) return;
        var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
        TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
        if (text != null)
            line.Append(text.enabled ? " \"" + (text.text ?? "").Replace("\n", "\\n") + "\"" : " [text off]");
        UnityEngine.UI.Image image = go.GetComponent<UnityEngine.UI.Image>();
        if (image != null)
            line.Append(!image.enabled ? " [image off]" : image.fillAmount < 1f ? " [fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]" : "");
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (toggle != null)
            line.Append(toggle.ImageOn != null && toggle.ImageOn.activeSelf ? " [toggle on]" : toggle.ImageOff != null && toggle.ImageOff.activeSelf ? " [toggle off]" : " [toggle -]");
        Console.WriteLine(line);
        for (int i = 0; i < go.transform.childCount; i++) Print(go.transform.GetChild(i).gameObject, depth + 1);
    }

    /// <summary>
    /// Marks errors phrased for the console user, printed without their type name.
    /// </summary>
    class HostError : Exception
    {
        public HostError(string message) : base(message) { }
    }
}
