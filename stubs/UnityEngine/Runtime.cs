// Stand-in for the game engine (UnityEngine): time, application, logging, coroutine yields, input, player prefs and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            time = deltaTime = smoothDeltaTime = realtimeSinceStartup = 0;
            timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            // Real time grows only by the simulated frame step here, where the engine reads the
            // wall clock.
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            smoothDeltaTime = smoothDeltaTime <= 0 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            time += deltaTime;
        }
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string persistentDataPath { get; internal set; } = "";
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => Engine.RequestQuit();

        /// <summary>
        /// Only prints the address, where the engine opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>
        /// Writes one line to standard output, with carriage returns dropped and newlines turned to
        /// spaces, and with no stack trace. The engine sends messages to its own log and console
        /// with a stack trace.
        /// </summary>
        static void Write(string prefix, object message) =>
            Console.Out.WriteLine(prefix + (message?.ToString() ?? "Null").Replace("\r", "").Replace('\n', ' '));

        public static void Log(object message) => Write("", message);

        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Write("Error: ", message);

        public static void LogException(Exception exception)
        {
            var at = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message + (at == null ? "" : " " + at));
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int startFrame;
        internal Func<bool> tick;
        internal float prog;
        bool done;

        public bool isDone => done;
        public float progress => prog;

        internal void Complete()
        {
            prog = 1f;
            done = true;
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object result;

        public Object asset => result;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> keysUp = new HashSet<KeyCode>(), queuedKeys = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0], queuedTouches;

        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Touch[] touches => (Touch[])current.Clone();

        internal static void QueueKey(KeyCode key) => queuedKeys.Add(key);
        internal static void QueueTouches(Touch[] t) => queuedTouches = t ?? new Touch[0];

        internal static void BeginFrame()
        {
            (keysUp, queuedKeys) = (queuedKeys, keysUp);
            current = queuedTouches ?? new Touch[0];
            queuedTouches = null;
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
            current = new Touch[0];
        }

        internal static void Reset()
        {
            keysUp.Clear();
            queuedKeys.Clear();
            current = new Touch[0];
            queuedTouches = null;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static void Load(string folder)
        {
            values.Clear();
            file = Path.Combine(folder, "PlayerPrefs.json");
            if (!File.Exists(file)) return;
            using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                foreach (var kind in doc.RootElement.EnumerateObject())
                    foreach (var p in kind.Value.EnumerateObject())
                        values[p.Name] = kind.Name == "ints" ? p.Value.GetInt32()
                            : kind.Name == "floats" ? p.Value.GetSingle() : (object)p.Value.GetString();
        }

        // Kept as {"ints": {...}, "floats": {...}, "strings": {...}}.
        internal static void Save()
        {
            if (file == null) return;
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kind in new[] { "ints", "floats", "strings" })
                {
                    w.WriteStartObject(kind);
                    foreach (var kv in values)
                        switch (kv.Value)
                        {
                            case int i when kind == "ints": w.WriteNumber(kv.Key, i); break;
                            case float f when kind == "floats": w.WriteNumber(kv.Key, f); break;
                            case string s when kind == "strings": w.WriteString(kv.Key, s); break;
                        }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(file, ms.ToArray());
        }

        static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        /// <summary>
        /// Writes the file on every change, where the engine holds changes until PlayerPrefs.Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(), loaded = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => registered[path] = asset;

        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out var a) && a) return Match(a, systemTypeInstance);
            if (loaded.TryGetValue(path, out var l) && l) return Match(l, systemTypeInstance);
            var file = Path.Combine(Engine.ResourcesFolder, path + ".json");
            // Only ScriptableObject types can come from a file here, read as JSON from
            // Engine.ResourcesFolder. The engine loads any asset type from its Resources folders.
            if (!typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract || !File.Exists(file))
                return null;
            var so = ScriptableObject.CreateInstance(systemTypeInstance);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
            so.name = Path.GetFileName(path);
            loaded[path] = so;
            return so;
        }

        static Object Match(Object asset, Type type) =>
            type.IsInstanceOfType(asset) ? asset
            : asset is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded at once, before the operation reports done, where the engine
            // loads it in the background.
            var r = new ResourceRequest { result = Load(path, type) };
            Engine.AddOp(r);
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing here; the engine frees assets that are no longer referenced.
            var op = new AsyncOperation();
            Engine.AddOp(op);
            return op;
        }
    }
}
