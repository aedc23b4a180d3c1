// Stand-in for the game engine (UnityEngine.SceneManagement): scenes built by registered builders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes here are made by running the callback given to Register for a name or build index,
    /// where Unity loads them from scene assets. While that callback runs, Target returns the new
    /// scene; otherwise it returns the active scene. Only after the callback returns are the
    /// scene's active objects woken and sceneLoaded raised.
    /// </summary>
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal SceneData data;

        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly List<(string name, int index, Action build)> registry = new List<(string, int, Action)>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData active, building, ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };

        internal static SceneData Target => building ?? active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => scenes.Count;

        public static void Register(string name, int buildIndex, Action build) => registry.Add((name, buildIndex, build));

        internal static void Reset()
        {
            registry.Clear();
            scenes.Clear();
            sceneLoaded = null;
            building = null;
            ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
            active = new SceneData { name = "", buildIndex = -1 };
            scenes.Add(active);
        }

        public static Scene GetActiveScene() => new Scene { data = active };

        public static Scene GetSceneAt(int index) => new Scene { data = scenes[index] };

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scenes.Contains(scene.data))
            {
                Debug.LogError("SceneManager.SetActiveScene failed; the scene is not loaded and therefore cannot be set active");
                return false;
            }
            active = scene.data;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Load(registry.FindIndex(r => r.name == sceneName), sceneName, mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            Load(registry.FindIndex(r => r.index == sceneBuildIndex), "#" + sceneBuildIndex, mode);

        // Progress rises to 0.9 over three frames; the fourth builds the scene.
        static AsyncOperation Load(int i, string what, LoadSceneMode mode)
        {
            if (i < 0)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var reg = registry[i];
            var op = new AsyncOperation();
            int stage = 0;
            Engine.AddOp(op, () =>
            {
                if (++stage < 4)
                {
                    op.prog = stage == 3 ? 0.9f : 0.3f * stage;
                    return false;
                }
                Build(reg.name, reg.index, reg.build, mode);
                return true;
            });
            return op;
        }

        static void Build(string name, int index, Action build, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToArray()) Unload(s);
            var sd = new SceneData { name = name, buildIndex = index };
            scenes.Add(sd);
            if (mode == LoadSceneMode.Single || active == null) active = sd;
            building = sd;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = null;
            }
            foreach (var g in Engine.live.ToArray())
                if (g.scene == sd && g.activeInHierarchy) Engine.WakeObject(g);
            var handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (Action<Scene, LoadSceneMode> h in handlers.GetInvocationList())
            {
                try
                {
                    h(new Scene { data = sd }, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void Unload(SceneData s)
        {
            scenes.Remove(s);
            foreach (var g in Engine.Roots(s)) Engine.DestroyNow(g);
            if (active == s) active = scenes.FirstOrDefault();
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            var sd = scenes.FirstOrDefault(s => s.buildIndex == sceneBuildIndex);
            if (sd == null || scenes.Count < 2)
            {
                Debug.LogError(sd == null ? "Scene to unload is invalid" : "Unloading the last loaded scene is not supported");
                return null;
            }
            var op = new AsyncOperation();
            Engine.AddOp(op, () =>
            {
                if (scenes.Contains(sd)) Unload(sd);
                return true;
            });
            return op;
        }
    }
}
