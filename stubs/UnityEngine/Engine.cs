// Stand-in for the game engine (UnityEngine): the frame loop, messages, coroutines, timers, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs a single-threaded imitation of Unity's player loop over the shared static lists of live
    /// objects, pending Starts, updaters, coroutines, timers, async operations and delayed
    /// destroys, which GameObject, Component and the other stubs reach through the internal hooks.
    /// Reset must come first, because it clears that shared state, rebinds the main thread and
    /// prepares the persistent data folder and other subsystems. Step runs one Frame on
    /// FrameScheduler, so task continuations queued during a frame run at the start of the next
    /// one. Run repeats Step until the given simulated time has passed or a quit is requested.
    /// </summary>
    public static class Engine
    {
        sealed class Messages
        {
            /// <summary>
            /// No LateUpdate is looked up here, so the stub never calls it, while Unity calls
            /// LateUpdate after every Update.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy;
        }

        // Task continuations started from script code (ContinueWith takes the current scheduler) run
        // on the main thread at the start of the next frame, as the engine's own context does.
        sealed class FrameScheduler : TaskScheduler
        {
            internal readonly ConcurrentQueue<Task> queue = new ConcurrentQueue<Task>();
            protected override void QueueTask(Task task) => queue.Enqueue(task);
            protected override bool TryExecuteTaskInline(Task task, bool queued) =>
                !queued && Environment.CurrentManagedThreadId == mainThread && TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() => queue;
            internal void RunQueued()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var t); n--) TryExecuteTask(t);
            }
        }

        static readonly FrameScheduler scheduler = new FrameScheduler();

        sealed class Timer
        {
            public float due;
            public long seq;
            public Object owner;
            public Action action;
        }

        sealed class AssetScope : IDisposable
        {
            public void Dispose() => assetDepth--;
        }

        internal static readonly List<GameObject> live = new List<GameObject>();
        static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();
        static List<Component> pendingStarts = new List<Component>();
        static readonly List<Component> updaters = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Coroutine> fromThreads = new ConcurrentQueue<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<(float due, Object obj)> doomed = new List<(float, Object)>();
        static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>(), ops = new List<AsyncOperation>();
        static long lastSeq;
        static int assetDepth, mainThread = Environment.CurrentManagedThreadId;
        internal static int frame;
        static bool quit;

        public static float DeviceFrameTime { get; set; }
        public static bool QuitRequested => quit;
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static long NextSeq() => ++lastSeq;

        internal static void RequestQuit() => quit = true;

        public static void Reset(string persistentDataPath)
        {
            foreach (var g in live)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            live.Clear();
            pendingStarts.Clear();
            updaters.Clear();
            coroutines.Clear();
            while (fromThreads.TryDequeue(out _)) { }
            scheduler.queue.Clear();
            timers.Clear();
            doomed.Clear();
            sceneOps.Clear();
            ops.Clear();
            assetDepth = 0;
            frame = 0;
            quit = false;
            mainThread = Environment.CurrentManagedThreadId;
            Time.Reset();
            Application.targetFrameRate = -1;
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Load(persistentDataPath);
            Resources.Reset();
            QualitySettings.Reset();
            Shader.Reset();
            Input.Reset();
            SceneManager.Reset();
        }

        public static IDisposable Assets()
        {
            assetDepth++;
            return new AssetScope();
        }

        public static void Run(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds - 1e-5f;
            while (!quit && Time.realtimeSinceStartup < end) Step();
        }

        public static void Step()
        {
            var task = new Task(Frame);
            task.RunSynchronously(scheduler);
            task.GetAwaiter().GetResult();
        }

        static void Frame()
        {
            frame++;
            // Unlike Unity, which measures real elapsed time, each frame advances by a fixed step
            // of max(1/targetFrameRate, DeviceFrameTime), with 60 used when targetFrameRate is not
            // positive. For example, targetFrameRate 30 and DeviceFrameTime 0.01 give a step of
            // 1/30 s.
            float dt = Math.Max(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60), DeviceFrameTime);
            Time.Advance(dt);
            Input.BeginFrame();
            scheduler.RunQueued();
            while (fromThreads.TryDequeue(out var queued)) Begin(queued);
            RunStarts();
            // FixedUpdate runs exactly once per frame, just before Update. Unity instead runs it
            // zero or more times per frame on its own fixed timestep.
            RunLoop(m => m.FixedUpdate);
            RunLoop(m => m.Update);
            RunCoroutines();
            RunOps();
            RunTimers();
            RunDestroys();
            Input.EndFrame();
            updaters.RemoveAll(c => c.destroyed);
        }

        /// <summary>
        /// Unity sends OnMouseDown, OnMouseUp and OnMouseUpAsButton only when a mouse raycast hits
        /// the collider, and across separate frames. Here all three go out at once with no raycast,
        /// and a Button's onClick is used when no enabled collider is found.
        /// </summary>
        public static void Click(GameObject go)
        {
            if (!go)
            {
                Debug.Log("Click: no object");
                return;
            }
            var collider = go.GetComponent<Collider>();
            if (go.activeInHierarchy && collider != null && collider.enabled)
            {
                foreach (var name in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
                    foreach (var c in go.components.ToArray())
                    {
                        var m = c is MonoBehaviour && !c.destroyed ? FindMethod(c.GetType(), name, false) : null;
                        if (m != null) Call(c, m);
                    }
                return;
            }
            var button = go.GetComponent<global::UnityEngine.UI.Button>();
            if (button != null && button.isActiveAndEnabled && button.interactable)
            {
                button.onClick.Invoke();
                return;
            }
            Debug.Log("Click: nothing on " + go.name + " takes the click");
        }

        public static void Key(KeyCode key) => Input.QueueKey(key);

        public static void Touches(params Touch[] touches) => Input.QueueTouches(touches);

        public static void After(float seconds, Object owner, Action action) => AddTimer(seconds, owner, action);

        // A scene path "Root/Child/Grandchild"; "Name[2]" picks the third child of that name (clones share names).
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var s in SceneManager.scenes.Append(SceneManager.ddol).ToArray())
                foreach (var r in Roots(s))
                {
                    var found = r.name == parts[0] ? Walk(r, parts, 0) : null;
                    if (found != null) return found;
                }
            return null;
        }

        static GameObject Walk(GameObject g, string[] parts, int i)
        {
            if (i == parts.Length - 1) return g;
            string name = parts[i + 1];
            int index = -1, seen = 0, open = name.LastIndexOf('[');
            if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out index)) name = name.Substring(0, open);
            foreach (var k in g.tr.kids)
            {
                if (k.go.name != name || (index >= 0 && seen++ != index)) continue;
                var found = Walk(k.go, parts, i + 1);
                if (found != null || index >= 0) return found;
            }
            return null;
        }

        internal static IEnumerable<GameObject> Roots(SceneData s) =>
            live.Where(g => g.scene == s && !g.destroyed && g.tr.par == null).ToArray();

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var g in live.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Messages

        static Messages MessagesOf(Type t)
        {
            lock (messages)
            {
                if (!messages.TryGetValue(t, out var m))
                    messages[t] = m = new Messages
                    {
                        Awake = FindMethod(t, "Awake", false), OnEnable = FindMethod(t, "OnEnable", false),
                        Start = FindMethod(t, "Start", false), Update = FindMethod(t, "Update", false),
                        FixedUpdate = FindMethod(t, "FixedUpdate", false), OnDisable = FindMethod(t, "OnDisable", false),
                        OnDestroy = FindMethod(t, "OnDestroy", false)
                    };
                return m;
            }
        }

        // The most derived declaration of that name, public or not.
        internal static MethodInfo FindMethod(Type t, string name, bool oneArgument)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                var m = t.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= (oneArgument ? 1 : 0));
                if (m != null) return m;
            }
            return null;
        }

        static object Call(Component c, MethodInfo m, object[] args = null)
        {
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.isEnabled;

        static bool Live(GameObject g) => !g.isAsset && !g.destroyed && (g.scene == null || g.scene != SceneManager.building);

        internal static void Register(GameObject g)
        {
            g.isAsset = assetDepth > 0;
            g.seq = NextSeq();
            if (g.isAsset) return;
            g.scene = SceneManager.Target;
            live.Add(g);
        }

        internal static void Wake(Component c)
        {
            var m = MessagesOf(c.GetType());
            if (!c.awoken)
            {
                c.awoken = true;
                if (m.Start != null || m.Update != null || m.FixedUpdate != null) pendingStarts.Add(c);
                if (m.Update != null || m.FixedUpdate != null) updaters.Add(c);
                if (m.Awake != null) Call(c, m.Awake);
            }
            if (!c.destroyed && !c.onEnableSent && IsEnabled(c) && c.go.activeInHierarchy)
            {
                c.onEnableSent = true;
                if (m.OnEnable != null) Call(c, m.OnEnable);
            }
        }

        internal static void WakeObject(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (!c.destroyed && g.activeInHierarchy) Wake(c);
        }

        static void WakeTree(GameObject root)
        {
            foreach (var g in root.Tree(false).ToArray()) WakeObject(g);
        }

        // The root and the descendants that are active below it.
        static IEnumerable<GameObject> Branch(GameObject g)
        {
            yield return g;
            foreach (var k in g.tr.kids.ToArray())
                if (k.go.active)
                    foreach (var d in Branch(k.go)) yield return d;
        }

        static void Disable(Component c)
        {
            if (c.onEnableSent)
            {
                c.onEnableSent = false;
                var m = MessagesOf(c.GetType()).OnDisable;
                if (m != null) Call(c, m);
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
        }

        static void SleepTree(GameObject root)
        {
            foreach (var g in Branch(root).ToArray())
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed) Disable(c);
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.active == value) return;
            bool was = g.activeInHierarchy;
            g.active = value;
            if (!Live(g) || was == g.activeInHierarchy) return;
            if (value) WakeTree(g);
            else SleepTree(g);
        }

        internal static void Reparented(Transform t, bool wasActive)
        {
            var g = t.go;
            if (t.par != null && !g.isAsset)
                foreach (var x in g.Tree(true)) x.scene = t.par.go.scene;
            if (!Live(g) || wasActive == g.activeInHierarchy) return;
            if (wasActive) SleepTree(g);
            else WakeTree(g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.awoken || b.destroyed || !Live(b.go) || !b.go.activeInHierarchy) return;
            if (b.isEnabled) Wake(b);
            else if (b.onEnableSent)
            {
                b.onEnableSent = false;
                var m = MessagesOf(b.GetType()).OnDisable;
                if (m != null) Call(b, m);
            }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(g.tr is RectTransform)) ToRect(g);
                return g.tr;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (g.GetComponent(r.m_Type0) == null) AddComponent(g, r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            g.Attach(c);
            Serial.FillEmpty(c);
            if (Live(g) && g.activeInHierarchy) Wake(c);
            return c;
        }

        static void ToRect(GameObject g)
        {
            var old = g.tr;
            var rt = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, par = old.par, kids = old.kids, go = g, seq = old.seq };
            if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = rt;
            foreach (var k in rt.kids) k.par = rt;
            g.components[g.components.IndexOf(old)] = rt;
            g.tr = rt;
            old.destroyed = true;
        }

        // Loop phases

        static void RunStarts()
        {
            for (int round = 0; round < 10 && pendingStarts.Count > 0; round++)
            {
                var list = pendingStarts;
                pendingStarts = new List<Component>();
                list.RemoveAll(c => c.destroyed || c.started);
                list.Sort((a, b) => a.go.seq != b.go.seq ? a.go.seq.CompareTo(b.go.seq) : a.seq.CompareTo(b.seq));
                var keep = new List<Component>();
                bool ran = false;
                foreach (var c in list)
                {
                    if (c.destroyed || c.started) continue;
                    if (!c.go.activeInHierarchy || !IsEnabled(c))
                    {
                        keep.Add(c);
                        continue;
                    }
                    c.started = ran = true;
                    var m = MessagesOf(c.GetType()).Start;
                    if (m != null && Call(c, m) is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                }
                keep.AddRange(pendingStarts);
                pendingStarts = keep;
                if (!ran) break;
            }
        }

        static void RunLoop(Func<Messages, MethodInfo> pick)
        {
            foreach (var c in updaters.ToArray())
            {
                if (c.destroyed || !c.started || !IsEnabled(c) || !c.go.activeInHierarchy) continue;
                var m = pick(MessagesOf(c.GetType()));
                if (m != null) Call(c, m);
            }
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            if (Environment.CurrentManagedThreadId != mainThread)
            {
                fromThreads.Enqueue(co);
                return co;
            }
            return Begin(co) ? co : null;
        }

        static bool Begin(Coroutine co)
        {
            var g = co.owner ? co.owner.go : null;
            if (g == null || g.isAsset || !g.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + g?.name + "' is inactive!");
                co.done = true;
                return false;
            }
            coroutines.Add(co);
            Advance(co);
            return true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (co.done) return;
                if (!more)
                {
                    Finish(co);
                    return;
                }
                var y = co.routine.Current;
                co.frame = frame;
                co.wait = y;
                // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included,
                // resumes next frame like null. Unity resumes those at the end of the same frame
                // or after the next FixedUpdate.
                if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
                else if (y is IEnumerator e)
                {
                    var child = new Coroutine { owner = co.owner, routine = e };
                    coroutines.Add(child);
                    Advance(child);
                    if (child.done) continue;
                    co.wait = child;
                    child.waiters.Add(co);
                }
                else if (y is Coroutine c)
                {
                    if (c.done) continue;
                    c.waiters.Add(co);
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (var w in co.waiters.ToArray())
                if (!w.done && w.owner && w.owner.go.activeInHierarchy) Advance(w);
        }

        static void Stop(Coroutine co)
        {
            co.done = true;
            foreach (var w in co.waiters) w.wait = null;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == (object)owner && !co.done && which(co)) Stop(co);
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.frame >= frame) continue;
                if (!co.owner || !co.owner.go.activeInHierarchy)
                {
                    Stop(co);
                    continue;
                }
                if (co.wait is WaitForSeconds && Time.time + 1e-5f < co.until || co.wait is Coroutine
                    || co.wait is AsyncOperation a && !a.isDone)
                    continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Async operations, timers, destruction

        internal static void AddOp(AsyncOperation op, Func<bool> tick = null)
        {
            op.startFrame = frame;
            op.tick = tick;
            (tick == null ? ops : sceneOps).Add(op);
        }

        static void RunOps()
        {
            foreach (var op in ops.ToArray())
                if (op.startFrame < frame) op.Complete();
            ops.RemoveAll(o => o.isDone);
            while (sceneOps.Count > 0 && sceneOps[0].startFrame < frame)
            {
                var op = sceneOps[0];
                if (!op.tick()) break;
                sceneOps.Remove(op);
                op.Complete();
            }
        }

        static void AddTimer(float seconds, Object owner, Action action) =>
            timers.Add(new Timer { due = Time.time + seconds, seq = NextSeq(), owner = owner, action = action });

        internal static void Invoke(MonoBehaviour mb, string methodName, float time)
        {
            var m = FindMethod(mb.GetType(), methodName, false);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            AddTimer(time, mb, () => Call(mb, m));
        }

        static void RunTimers()
        {
            while (true)
            {
                Timer next = null;
                foreach (var t in timers)
                    if (t.due <= Time.time + 1e-5f && (next == null || t.due < next.due || t.due == next.due && t.seq < next.seq))
                        next = t;
                if (next == null) return;
                timers.Remove(next);
                if (next.owner is null || !next.owner.destroyed)
                {
                    try
                    {
                        next.action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!(obj is null)) doomed.Add((Time.time + t, obj));
        }

        static void RunDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                var due = doomed.Where(d => d.due <= Time.time).ToArray();
                if (due.Length == 0) return;
                doomed.RemoveAll(d => d.due <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                var tree = g.Tree(true).ToArray();
                if (Live(g))
                {
                    if (g.activeInHierarchy) SleepTree(g);
                    foreach (var x in tree)
                        foreach (var c in x.components.ToArray())
                        {
                            var m = c.awoken && !c.destroyed ? MessagesOf(c.GetType()).OnDestroy : null;
                            if (m != null) Call(c, m);
                        }
                }
                foreach (var x in tree)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                }
                g.tr.par?.kids.Remove(g.tr);
                live.RemoveAll(x => x.destroyed);
            }
            else if (obj is Transform t)
                Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (obj is Component c)
            {
                if (c.go != null && Live(c.go))
                {
                    Disable(c);
                    var m = c.awoken ? MessagesOf(c.GetType()).OnDestroy : null;
                    if (m != null) Call(c, m);
                }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g == null || g.isAsset) return;
            if (g.tr.par != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            foreach (var x in g.Tree(true)) x.scene = SceneManager.ddol;
        }

        internal static void SendMessage(GameObject g, string methodName, object value)
        {
            if (!g.activeInHierarchy) return;
            bool received = false;
            foreach (var c in g.components.ToArray())
            {
                var m = c is MonoBehaviour && !c.destroyed ? FindMethod(c.GetType(), methodName, true) : null;
                if (m == null) continue;
                received = true;
                Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Instantiate

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                var copy = (Object)Serial.Copy(original, map, true);
                copy.id = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(source, map, pairs, true);
            foreach (var (s, d) in pairs)
            {
                Serial.CopyFields(s, d, map);
                if (s is Behaviour sb) ((Behaviour)d).isEnabled = sb.isEnabled;
            }
            var t = root.tr;
            if (parent != null)
            {
                t.par = parent;
                parent.kids.Add(t);
                if (!root.isAsset)
                    foreach (var x in root.Tree(true)) x.scene = parent.go.scene;
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            if (Live(root) && root.activeInHierarchy) WakeTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs, bool isRoot)
        {
            var g = new GameObject(isRoot ? src.name + "(Clone)" : src.name) { tag = src.tag, isStatic = src.isStatic };
            g.active = src.active;
            map[src] = g;
            foreach (var c in src.components.ToArray())
            {
                if (c.destroyed) continue;
                if (c is Transform st)
                {
                    if (st is RectTransform) ToRect(g);
                    g.tr.lp = st.lp;
                    g.tr.lr = st.lr;
                    g.tr.ls = st.ls;
                    map[st] = g.tr;
                    continue;
                }
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var k in src.tr.kids.ToArray())
            {
                var kg = CloneTree(k.go, map, pairs, false);
                kg.tr.par = g.tr;
                g.tr.kids.Add(kg.tr);
            }
            return g;
        }
    }
}
