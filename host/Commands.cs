// The start: the player's commands (wait, click, key, touch, show, quit) and the plain printing of objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Commands
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // False when the session ends (quit, or the game called Application.Quit).
    public static bool Run(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        try
        {
            switch (w[0])
            {
                case "wait":
                    Engine.Run(float.Parse(w[1], Inv));
                    break;
                case "click":
                    GameObject go = Engine.Find(rest);
                    if (go == null) Console.WriteLine("not found: " + rest);
                    else Engine.Click(go);
                    break;
                case "key":
                    Engine.Key(Enum.Parse<KeyCode>(w[1], true));
                    break;
                case "touch":
                    if (w.Length != 5 && w.Length != 9) throw new FormatException("touch needs 4 or 8 numbers");
                    Touch[] touches = new Touch[(w.Length - 1) / 4];
                    for (int i = 0; i < touches.Length; i++)
                    {
                        Vector2 d = new Vector2(F(w[4 * i + 3]), F(w[4 * i + 4]));
                        touches[i] = new Touch
                        {
                            position = new Vector2(F(w[4 * i + 1]), F(w[4 * i + 2])),
                            deltaPosition = d,
                            phase = d.x == 0 && d.y == 0 ? TouchPhase.Stationary : TouchPhase.Moved
                        };
                    }
                    Engine.Touches(touches);
                    Engine.Step();
                    break;
                case "show":
                    if (rest.Length == 0) ShowTree();
                    else ShowObject(rest);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + w[0]);
                    Console.WriteLine(Program.Usage);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
        if (Engine.QuitRequested)
        {
            Console.WriteLine("the game quit (Application.Quit)");
            return false;
        }
        return true;
    }

    static Component[] Own(GameObject g) => g.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == g).ToArray();

    static float F(string s) => float.Parse(s, Inv);

    static void ShowTree()
    {
        Console.WriteLine("time " + Time.time.ToString("0.00", Inv) + "s, active scene " + SceneManager.GetActiveScene().name);
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene s = SceneManager.GetSceneAt(i);
            Console.WriteLine("scene " + (s.name == "" ? "(untitled)" : s.name) + " #" + s.buildIndex);
            foreach (GameObject g in Engine.Roots(s.data))
                ShowNode(g, 1);
        }
        Console.WriteLine("scene DontDestroyOnLoad");
        foreach (GameObject g in Engine.Roots(SceneManager.ddol)) ShowNode(g, 1);
    }

    static void ShowNode(GameObject g, int depth)
    {
        if (!g.activeInHierarchy) return;
        Transform t = g.transform;
        string comps = string.Join(", ", Own(g).Where(c => !(c is Transform)).Select(c => c.GetType().Name));
        Console.WriteLine(new string(' ', depth * 2) + g.name + "  pos " + V(t.position) + " rot " + V(t.eulerAngles) + (comps.Length > 0 ? "  [" + comps + "]" : ""));
        for (int i = 0; i < t.childCount; i++) ShowNode(t.GetChild(i).gameObject, depth + 1);
    }

    static void ShowObject(string path)
    {
        GameObject g = Engine.Find(path);
        if (g == null)
        {
            Console.WriteLine("not found: " + path);
            return;
        }
        Transform t = g.transform;
        Console.WriteLine(g.name + " active " + g.activeSelf + " (in hierarchy " + g.activeInHierarchy + "), tag " + g.tag);
        Console.WriteLine("  Transform: localPosition " + V(t.localPosition) + ", localEulerAngles " + V(t.localEulerAngles) + ", localScale " + V(t.localScale) +
            ", position " + V(t.position) + ", children " + (t.childCount == 0 ? "none" : string.Join(", ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name))));
        foreach (Component c in Own(g))
        {
            if (c is Transform) continue;
            Console.WriteLine("  " + c.GetType().FullName + ":");
            foreach (var (name, value) in Members(c)) Console.WriteLine("    " + name + " = " + Format(value, 0));
        }
    }

    // Public fields and [SerializeField] ones of the whole type chain; for engine types also their plain public properties.
    static IEnumerable<(string, object)> Members(Component c)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        var chain = new List<Type>();
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType) chain.Insert(0, t);
        string[] skip = { "mesh", "material", "main", "emission", "gameObject", "transform" };
        foreach (Type t in chain)
        {
            bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
            foreach (FieldInfo f in t.GetFields(flags))
            {
                if (f.IsPublic || (!engine && f.IsDefined(typeof(SerializeField))))
                {
                    yield return (f.Name, Try(() => f.GetValue(c)));
                }
            }
            if (!engine) continue;
            foreach (PropertyInfo p in t.GetProperties(flags))
            {
                if (p.GetMethod != null && p.GetMethod.IsPublic && p.GetIndexParameters().Length == 0 && !skip.Contains(p.Name))
                {
                    yield return (p.Name, Try(() => p.GetValue(c)));
                }
            }
        }
        if (c is Behaviour b) yield return ("enabled", b.enabled);
    }

    static object Try(Func<object> get)
    {
        try
        {
            return get();
        }
        catch (Exception e)
        {
            return "<" + (e.InnerException ?? e).GetType().Name + ">";
        }
    }

    static string V(Vector3 v) => "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")";

    static string N(float f) => Math.Round(f, 2) == 0 ? "0" : f.ToString("0.##", Inv);

    static string Format(object v, int depth)
    {
        switch (v)
        {
            case null: return "null";
            case string s: return "\"" + s + "\"";
            case UnityEngine.Object o: return o ? "\"" + o.name + "\" (" + o.GetType().Name + ")" : "null";
            case Vector3 v3: return V(v3);
            case float f: return f.ToString("0.###", Inv);
            case AnimationCurve curve: return "curve of " + curve.keys.Length + " keys, " + string.Join(" ", curve.keys.Select(k => "(" + k.time.ToString("0.##", Inv) + ", " + k.value.ToString("0.##", Inv) + ")"));
            case Delegate _: return "delegate";
            case IEnumerable list when depth < 2:
                var items = list.Cast<object>().ToList();
                return "[" + string.Join(", ", items.Take(12).Select(x => Format(x, depth + 1))) + (items.Count > 12 ? ", ... " + items.Count + " in all" : "") + "]";
        }
        Type t = v.GetType();
        if (t.IsPrimitive || t.IsEnum || depth >= 2 || t.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(ValueType) && t.Namespace == "UnityEngine")
        {
            return Convert.ToString(v, Inv);
        }
        var sb = new StringBuilder("{");
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            sb.Append(sb.Length > 1 ? ", " : "").Append(f.Name).Append(" = ").Append(Format(f.GetValue(v), depth + 1));
        }
        return sb.Append("}").ToString();
    }
}
