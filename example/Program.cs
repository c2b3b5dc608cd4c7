// The host: plays the engine's part. It starts in Splash, runs 30 frames a second and reads a
// script of commands (a file named on the command line, or standard input), one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs a text script against the engine, one command a line. Many commands end by advancing the
/// engine one 1/30 s frame, so a script's timing is counted in frames.
/// </summary>
public static class Host
{
    /// <summary>
    /// One frame's time in seconds, 1/30 ≈ 0.0333. It is passed to Engine.Frame by each command
    /// that ends a frame.
    /// </summary>
    const float Frame = 1f / 30;

    public static void Main(string[] args)
    {
        Start();
        // Without a file argument, all of standard input is read at once and split at '\n'. A '\r'
        // left by Windows line endings is removed by the Trim in Execute.
        var script = args.Length > 0 ? File.ReadAllLines(args[0]) : Console.In.ReadToEnd().Split('\n');
        foreach (var line in script)
        {
            // Each line runs in its own try, so a failing command prints one error line and the
            // script goes on. The inner exception's message is preferred because reflection calls
            // such as Click's Invoke wrap the real error in a TargetInvocationException.
            try { Execute(line); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
        // Player prefs are saved once, after the last command has run.
        PlayerPrefs.Save();
    }

    /// <summary>Hands the scene builders to the engine and opens the first scene, Splash.</summary>
    public static void Start()
    {
        // From here on the engine calls Scenes.Build with a scene's name to construct that scene.
        Engine.SceneBuilder = Scenes.Build;
        // Except skips names already registered, so calling Start a second time adds no duplicates
        // to the engine's list.
        Engine.Scenes.AddRange(Scenes.Names.Except(Engine.Scenes));
        Engine.LoadNow("Splash");
    }

    public static void Execute(string line)
    {
        // Words are split on single spaces with empty entries dropped, so "tap  10   20" still
        // gives three words. Tabs are not separators.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with '#' are skipped: no echo and no frame.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        Console.WriteLine("> " + line.Trim());
        // arg is the second word, or null when the command stands alone. Commands that need it
        // then throw, and Main prints the error.
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "photo":
                // The 2x2 size is only a start: LoadImage replaces it with the decoded image's
                // size. The photo command ends no frame, and the texture waits in Scenes.testPhoto
                // until an editing scene is built.
                var photo = new Texture2D(2, 2);
                photo.LoadImage(File.ReadAllBytes(arg));
                Scenes.testPhoto = photo;
                return;
            // The scene is loaded by name, then the shared frame at the bottom runs, as for every
            // command that breaks out of the switch.
            case "scene": SceneManager.LoadScene(arg); break;
            // wait passes the parsed number to Engine.Run and adds no frame of its own.
            case "wait": Engine.Run(Number(arg)); return;
            // Words after the target are joined again with single spaces into one argument. For
            // example, "click PhotoSelector.WatchAds 1" passes "1", and "click X.Y a b" passes "a
            // b".
            case "click": Click(arg, words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); break;
            // FindObject prefers an active object of that name, so when names repeat, close acts
            // on the one currently shown.
            case "open": case "close": FindObject(arg).SetActive(words[0] == "open"); break;
            case "touch":
                // The words after the command are read as x y pairs, and (Length - 1) / 2 drops an
                // odd last word. For example, "touch 10 20 30 40" gives (10,20) and (30,40), while
                // "touch 10 20 30" gives only (10,20).
                var points = Enumerable.Range(0, (words.Length - 1) / 2).Select(i => new Vector2(Number(words[1 + 2 * i]), Number(words[2 + 2 * i]))).ToArray();
                // Fingers that are down and move end no frame: the next command's frame sees the move.
                bool moving = Input.touchCount == points.Length && Input.touches.All(t => t.phase != TouchPhase.Ended);
                // moving was computed from the touches before this call: same finger count and
                // none ended. A first touch or a change in the number of fingers therefore ends a
                // frame.
                Input.SetTouches(points);
                if (moving) return;
                break;
            case "release": Input.Release(); break;
            case "tap":
                // tap presses one finger, ends a frame with it down and releases it; the break
                // then ends a second frame in which the release is seen. It reads words[1] and
                // words[2] directly, so a tap with fewer words throws.
                Input.SetTouches(new Vector2(Number(words[1]), Number(words[2])));
                Engine.Frame(Frame);
                Input.Release();
                break;
            case "shake":
                // A shake lasts one frame at acceleration (3,3,-1). The value returns to (0,0,-1)
                // before the closing frame, so that frame already sees the resting value.
                Input.acceleration = new Vector3(3, 3, -1);
                Engine.Frame(Frame);
                Input.acceleration = new Vector3(0, 0, -1);
                break;
            // Enum.Parse is case-sensitive here and throws on a name that is not a KeyCode; Main
            // prints the error.
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); break;
            case "voice": VoiceRepeater.Hear(VoiceRepeater.LoadWav(File.ReadAllBytes(arg))); break;
            // print formats the member's current value and ends no frame, so reading values
            // between commands leaves the script's timing unchanged.
            case "print": Console.WriteLine(arg + " = " + Format(Member(arg, out var target).GetValue(target))); return;
            case "set":
                // Only the first word of the path picks the type, and that type's namespace must
                // be UnityEngine, UnityEngine.UI or UnityEngine.SceneManagement. A path on Screen
                // passes this check, while one on PhotoSelector throws.
                if (!new[] { "UnityEngine", "UnityEngine.UI", "UnityEngine.SceneManagement" }.Contains(FindType(arg.Split('.')[0]).Namespace))
                    throw new ArgumentException("set gives the device's values (the engine's) only, not the app's own state: " + arg);
                var member = Member(arg, out var owner);
                // The third word is converted to the member's type by Convert, so a GameObject or
                // Component member takes an object's name. set ends no frame.
                member.SetValue(owner, Convert(words[2], member.Type));
                return;
            default: Console.WriteLine("unknown command: " + words[0]); return;
        }
        // The one frame shared by every command that leaves the switch by break.
        Engine.Frame(Frame);
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any system locale. Anything that is not a
    /// number throws and is reported by Main.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>A GameObject by name: an active one first, else an inactive one.</summary>
    public static GameObject FindObject(string name)
    {
        // All objects with that name are gathered first. The first one active in the hierarchy
        // wins, else the first inactive one; with none, an ArgumentException is thrown.
        var all = Engine.Objects().Where(g => g.name == name).ToArray();
        return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault() ?? throw new ArgumentException("no GameObject " + name);
    }

    /// <summary>
    /// Types are matched by simple name, first in the app's assembly (SwapFaces') and then in the
    /// engine's (GameObject's). Namespaces are ignored, so when two types share a name the first
    /// one found is used.
    /// </summary>
    static Type FindType(string name) =>
        new[] { typeof(SwapFaces).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name)
        ?? throw new ArgumentException("no type " + name);

    /// <summary>The active, enabled component of that type, as a button's target.</summary>
    static Component Active(Type type) => UnityEngine.Object.FindObjectOfType(type) as Component ?? throw new ArgumentException("no active " + type.Name);

    /// <summary>A button press: the void method (public or private) of the active component, with its argument.</summary>
    static void Click(string target, string arg)
    {
        // parts[1] is the method name; anything after a second dot is ignored.
        var parts = target.Split('.');
        var type = FindType(parts[0]);
        var named = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == parts[1]).ToArray();
        // Among void methods of that name, the first is chosen whose parameter count fits the call
        // (none without an argument, one with it) or whose parameters all have defaults. For
        // example, WatchAds(int) with "1" matches on count.
        var method = named.Where(m => m.ReturnType == typeof(void)).FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1) || m.GetParameters().All(p => p.HasDefaultValue))
            ?? throw new ArgumentException(named.Any(m => m.ReturnType != typeof(void)) ? "a button calls only methods that return nothing (void): " + target : "no method " + target);
        var ps = method.GetParameters();
        // Without an argument each parameter takes its default value. With one, the same string is
        // converted for every parameter.
        object[] args = ps.Select(p => arg == null ? p.DefaultValue : Convert(arg, p.ParameterType)).ToArray();
        // Invoke wraps any exception thrown inside the method, and Main unwraps it for the
        // message.
        method.Invoke(Active(type), args);
    }

    static object Convert(string value, Type type)
    {
        // Object and component parameters are given by name in the script: a GameObject by its own
        // name, a component as the one of that type on the named object.
        if (type == typeof(GameObject)) return FindObject(value);
        if (typeof(Component).IsAssignableFrom(type)) return FindObject(value).GetComponent(type);
        // Other types go through ChangeType with invariant culture, for example "1" to int 1 or
        // "true" to bool true.
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Textures print as width x height, for example "1080x1920". Numbers print in invariant
    /// culture, so 0.5 is "0.5", and null prints "null".
    /// </summary>
    static string Format(object v) => v is Texture t ? t.width + "x" + t.height : v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v?.ToString() ?? "null";

    /// <summary>
    /// Lets Member return a field or a property behind one Type, GetValue and SetValue. The field
    /// is used whenever it is set, otherwise the property.
    /// </summary>
    sealed class Accessor
    {
        public FieldInfo fieldInfo; public PropertyInfo property;
        public Type Type => fieldInfo?.FieldType ?? property.PropertyType;
        public object GetValue(object o) => fieldInfo != null ? fieldInfo.GetValue(o) : property.GetValue(o);
        public void SetValue(object o, object v) { if (fieldInfo != null) fieldInfo.SetValue(o, v); else property.SetValue(o, v); }
    }

    /// <summary>TYPE.MEMBER: a public field or property, static or of the active TYPE component.</summary>
    static Accessor Member(string path, out object target)
    {
        var parts = path.Split('.');
        var type = FindType(parts[0]);
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
        var a = new Accessor { fieldInfo = type.GetField(parts[1], flags), property = type.GetProperty(parts[1], flags) };
        if (a.fieldInfo == null && a.property == null) throw new ArgumentException("no member " + path);
        // Whether the member is static comes from the field, or else from the property's getter.
        bool isStatic = a.fieldInfo?.IsStatic ?? a.property.GetMethod.IsStatic;
        // Static members need no target. Instance members are read from or written to the active
        // component of that type that FindObjectOfType returns.
        target = isStatic ? null : Active(type);
        return a;
    }
}
