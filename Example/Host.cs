// The Unity player's part: starts the App scene, takes a user's input as commands, runs frames
// until nothing is pending, and tells what changed on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// The last snapshot, mapping path to ": text" or to an empty value. Changes diffs against it
    /// and then replaces it, so each command reports only what changed since the one before.
    /// </summary>
    static Dictionary<string, string> shown = new Dictionary<string, string>();

    /// <summary>Starts the player on the App scene; with vr, as a Cardboard build starts.</summary>
    public static void Start(bool vr)
    {
        EngineHost.Reset();
        // Registers the builder under "App", which LoadScene below asks for by name.
        Scenes.Register();
        EngineHost.StartXR(vr, vr ? "cardboard" : string.Empty);
        EngineHost.LoadScene("App");
        EngineHost.RunUntilIdle();
        // The baseline snapshot, so the first command's diff leaves out what the scene already
        // showed at start.
        shown = Snapshot();
    }

    /// <summary>Carries out one command and returns what it printed or what changed on screen.</summary>
    public static string Run(string line)
    {
        // Splits on whitespace and keeps a double-quoted run as one word without its quotes. For
        // example, type Canvas/PageSignIn/InputUsername "a b" gives three words, the last being a
        // b.
        List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        if (words.Count == 0) return string.Empty;
        string verb = words[0], rest = line.Trim().Substring(verb.Length).Trim();
        // Parses word i with the invariant culture, so 0.5 reads the same on any locale; a missing
        // or non-numeric word throws.
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (verb)
        {
            case "screen": return Describe(Snapshot().Select(p => p.Key + p.Value));
            case "print": return Convert.ToString(Member(words[1]), CultureInfo.InvariantCulture);
            case "wait":
                // Steps frame by frame until game time passes the given seconds, then reports
                // changes without the idle run that the other commands get.
                for (float end = Time.time + F(1); Time.time < end;) EngineHost.Step();
                return Changes();
            case "type": Find(words[1]).GetComponent<InputField>().text = string.Join(" ", words.Skip(2)); break;
            // Every key command presses Escape, whatever word follows it.
            case "key": EngineHost.PressKey(KeyCode.Escape); break;
            case "tap": EngineHost.Tap(Find(words[1])); break;
            case "look": EngineHost.LookAt(Find(words[1])); break;
            case "head": EngineHost.Head(F(1), F(2)); break;
            case "drag": EngineHost.Drag(F(1), F(2)); break;
            case "gyro": EngineHost.Gyro(new Vector3(F(1), F(2), F(3))); break;
            // Any other verb is Type.Method, called on that component with the remaining words as
            // arguments.
            default: Press(verb, words.Skip(1).ToList()); break;
        }
        // Lets the scene run until nothing is pending before diffing, so effects spread over
        // several frames show in this command's answer.
        EngineHost.RunUntilIdle();
        return Changes();
    }

    /// <summary>A button whose OnClick calls Type.Method on the scene's component of that type.</summary>
    static void Press(string target, List<string> args)
    {
        string[] parts = target.Split('.');
        Component component = Component(parts[0]) ?? throw new ArgumentException("no " + parts[0] + " in the scene");
        // Takes the first public method of that name whose parameters beyond the given words are
        // all optional. With one word, M(string a, int b = 0) fits and M(string a, int b) doesn't;
        // if none fits, it throws InvalidOperationException.
        MethodInfo method = component.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length >= args.Count && m.GetParameters().Skip(args.Count).All(p => p.IsOptional));
        // A GameObject parameter takes a path, and a Component parameter takes the component of
        // that type on the object at that path. Any other type is converted in the invariant
        // culture, and parameters left unfilled get their defaults.
        object[] values = method.GetParameters().Select((p, i) => i >= args.Count ? p.DefaultValue
            : p.ParameterType == typeof(GameObject) ? Find(args[i])
            : typeof(Component).IsAssignableFrom(p.ParameterType) ? Find(args[i]).GetComponent(p.ParameterType)
            : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(component, values);
    }

    static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException("nothing at " + path);

    static Component Component(string typeName)
    {
        var all = EngineHost.Objects.SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == typeName).ToList();
        // Prefers an active instance, so a type found on both an inactive and an active object
        // resolves to the active one. It returns null when no instance exists.
        return all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault();
    }

    /// <summary>Type.member[.member…]: a member of the scene's component of that type, or of a static class.</summary>
    static object Member(string path)
    {
        string[] parts = path.Split('.');
        object value = Component(parts[0]);
        // With no such component, it looks for a type of that simple name in every loaded assembly
        // and reads its members with a null target. If no such type exists, it throws.
        Type type = value?.GetType() ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.Name == parts[0])).First(t => t != null);
        const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        foreach (string name in parts.Skip(1))
        {
            FieldInfo field = type.GetField(name, any);
            // A field is tried first, then a property. A name that is neither throws
            // NullReferenceException, as does stepping past a null value.
            value = field != null ? field.GetValue(value) : type.GetProperty(name, any).GetValue(value);
            type = value?.GetType();
        }
        return value;
    }

    /// <summary>Every active object by path, with its text or picture.</summary>
    static Dictionary<string, string> Snapshot()
    {
        var result = new Dictionary<string, string>();
        foreach (GameObject go in EngineHost.Objects.Where(g => g.activeInHierarchy))
        {
            string path = go.name;
            // Builds the path from the root down, e.g. Canvas/PageSignIn/InputUsername.
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            string content = go.GetComponent<Text>()?.text ?? go.GetComponent<InputField>()?.text;
            if (content == null && go.GetComponent<Image>() is Image image) content = image.sprite != null ? "[" + image.sprite.name + "]" : null;
            string key = path;
            // Repeated paths are numbered from 2 in enumeration order, so a second
            // Canvas/Container becomes Canvas/Container#2.
            for (int n = 2; result.ContainsKey(key); n++) key = path + "#" + n;
            // The value begins with ": " so that key plus value reads as "path: text". Newlines
            // are escaped to keep each object on one line.
            result[key] = content == null ? string.Empty : ": " + content.Replace("\n", "\\n");
        }
        return result;
    }

    /// <summary>Objects shown (+) or hidden (-), and texts or pictures changed (~), since the last command.</summary>
    static string Changes()
    {
        Dictionary<string, string> now = Snapshot(), before = shown;
        shown = now;
        // True when the path's parent is in set but not in other, meaning the parent itself
        // appeared or vanished.
        bool Under(string path, Dictionary<string, string> set, Dictionary<string, string> other)
            => path.Contains('/') && set.ContainsKey(path.Substring(0, path.LastIndexOf('/'))) && !other.ContainsKey(path.Substring(0, path.LastIndexOf('/')));
        var lines = new List<string>();
        // Children of a newly shown parent are listed only if they have content. A value of length
        // 2 is ": " with empty text and is skipped, as is an empty value.
        lines.AddRange(now.Where(p => !before.ContainsKey(p.Key) && (!Under(p.Key, now, before) || p.Value.Length > 2)).Select(p => "+ " + p.Key + p.Value));
        // Objects hidden along with their parent are left out; the parent's own line stands for
        // them.
        lines.AddRange(before.Where(p => !now.ContainsKey(p.Key) && !Under(p.Key, before, now)).Select(p => "- " + p.Key));
        lines.AddRange(now.Where(p => before.TryGetValue(p.Key, out string old) && old != p.Value).Select(p => "~ " + p.Key + p.Value));
        return Describe(lines);
    }

    static string Describe(IEnumerable<string> lines)
    {
        var text = new StringBuilder();
        foreach (string l in lines) text.AppendLine(l);
        // Drops the final newline; an empty list gives an empty string.
        return text.ToString().TrimEnd();
    }
}
