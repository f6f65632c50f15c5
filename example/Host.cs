// The host's part: builds the scenes on the stand-in engine, runs the frames, and takes the user's
// actions, a line each (see README.md): wait, click, scroll, and PATH.MEMBER [VALUE].
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class Host
{
    public const float FrameTime = 0.02f;

    public bool quit;

    public Host(string dataPath)
    {
        // Parsing and printing then use '.' as the decimal point whatever the machine's locale, so
        // "wait 0.5" reads the same everywhere.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Every earlier root and all input state are destroyed first, so the scenes are built into
        // an empty engine.
        EngineLoop.Clear();
        Application.persistentDataPath = dataPath;
        Application.quitting += () => quit = true;
        SceneManager.Register(Scenes.ShootingRange, Scenes.BuildShootingRange);
        Scenes.BuildMain();
    }

    public void Wait(float seconds)
    {
        // Math.Max makes every wait step at least one frame, so "wait 0" still advances once; for
        // example, "wait 0.5" runs Math.Round(0.5 / 0.02) = 25 frames, and a quit stops the loop
        // early.
        for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds / FrameTime)) && !quit; frame++)
        {
            EngineLoop.Step(FrameTime);
        }
    }

    /// <summary>A GameObject by its names from the top, separated by '/'.</summary>
    public GameObject Find(string path)
    {
        string[] names = path.Split('/');
        Transform found = EngineLoop.Roots().FirstOrDefault(r => r.name == names[0])?.transform;
        foreach (string name in names.Skip(1))
        {
            // Each further name takes the first child with that name. Once a step fails, found
            // stays null, so "Field/Nope/Formation" throws with the whole path.
            found = found == null ? null : Enumerable.Range(0, found.childCount).Select(found.GetChild).FirstOrDefault(c => c.name == name);
        }
        return found == null ? throw new ArgumentException("no object " + path) : found.gameObject;
    }

    public T Find<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>Runs one line; returns what it prints, or null.</summary>
    public string Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return null;
        // A missing argument, as in a bare "wait", throws IndexOutOfRangeException, and Program
        // prints it as an error.
        string[] words = line.Split(' ');
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(words[1]));
                return null;
            case "click":
                // The pointer moves before the button is performed, so the press is handled at the
                // new position.
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                InputSystem.Perform("<Mouse>/leftButton", 1f);
                return null;
            case "scroll":
                InputSystem.Perform("<Mouse>/scroll/y", float.Parse(words[1]));
                return null;
        }
        // The path ends at the first '.', so names with spaces work. For example,
        // "Results.mainMenu" finds Results and prints its mainMenu field as "Main Menu".
        int dot = line.IndexOf('.');
        if (dot < 0) throw new ArgumentException("not a command: " + line);
        // A count of 2 keeps everything after the member name as one value, spaces included.
        string[] rest = line.Substring(dot + 1).Split(' ', 2);
        return Member(Find(line.Substring(0, dot)), rest[0], rest.Length > 1 ? rest[1] : null);
    }

    // a method called as a widget's event would call it, or a field or property set or printed
    static string Member(GameObject go, string member, string value)
    {
        // Components are tried in the order they were added, Transform first. On each one, a
        // public method of that name wins over a field or property, and the first component that
        // has any of them ends the search.
        foreach (Component c in go.GetComponents<Component>())
        {
            Type type = c.GetType();
            MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == member && !m.IsGenericMethodDefinition).ToArray();
            if (methods.Length > 0) return Call(c, methods, value);
            MemberInfo field = (MemberInfo)type.GetField(member) ?? type.GetProperty(member);
            if (field == null) continue;
            if (value == null) return Show(field is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)field).GetValue(c));
            Unquote(ref value);
            if (field is FieldInfo info) info.SetValue(c, Convert(value, info.FieldType));
            else ((PropertyInfo)field).SetValue(c, Convert(value, ((PropertyInfo)field).PropertyType));
            return null;
        }
        throw new ArgumentException($"no member {member} on {go.name}");
    }

    // a quoted value goes to a string parameter; otherwise a number or bool parameter is tried first
    static string Call(Component c, MethodInfo[] methods, string value)
    {
        bool quoted = Unquote(ref value);
        // OrderBy is stable and puts false first. A quoted value tries overloads whose first
        // parameter is a string first; an unquoted one tries the others first, so "5" reaches a
        // number overload before a string one.
        foreach (MethodInfo m in methods.OrderBy(m => m.GetParameters().FirstOrDefault()?.ParameterType == typeof(string) != quoted))
        {
            ParameterInfo[] parameters = m.GetParameters();
            if (parameters.Length != (value == null ? 0 : 1)) continue;
            object[] args;
            // An overload whose parameter can't parse the text is skipped, and the loop goes on to
            // the next overload.
            try { args = parameters.Select(p => Convert(value, p.ParameterType)).ToArray(); }
            catch (FormatException) { continue; }
            // The script's own exception is rethrown with its stack, not wrapped, so Program
            // reports its real type.
            try { return Show(m.Invoke(m.IsStatic ? null : c, args)); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
        throw new ArgumentException($"no overload of {methods[0].Name} takes '{value}'");
    }

    static bool Unquote(ref string value)
    {
        // Length > 1 keeps a lone '"' unquoted, and '""' becomes the empty string.
        bool quoted = value != null && value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\"");
        if (quoted) value = value.Substring(1, value.Length - 2);
        return quoted;
    }

    static object Convert(string value, Type type) =>
        type == typeof(string) ? value : type == typeof(bool) ? bool.Parse(value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

    /// <summary>
    /// The string case must come before IEnumerable, because a string is also a sequence of chars.
    /// A List of Toggles shows as their names joined by ", ".
    /// </summary>
    static string Show(object value) => value switch
    {
        null => null,
        string s => s,
        UnityEngine.Object o => o.name,
        IEnumerable items => string.Join(", ", items.Cast<object>().Select(Show)),
        _ => System.Convert.ToString(value, CultureInfo.InvariantCulture),
    };
}
