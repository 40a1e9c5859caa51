// Stand-in for the Unity engine: SceneManager and Scene. A scene's contents come from an action
// that the host registers under the scene's name, since scene files are not part of the project.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData { public string name; public bool loaded = true; }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.AllRoots()) if (go.scene.data == data) list.Add(go);
            return list.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active, building;
        internal static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static Scene GetActiveScene() { return new Scene { data = building ?? active }; }
        public static int sceneCount => loaded.Count;

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { pending.Add((name, mode, null)); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            bool done = false;
            op.doneWhen = () => done;
            pending.Add((name, mode, op));
            op.onLoaded = () => done = true;
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            foreach (SceneData s in loaded.ToArray()) if (s.name == name) Unload(s);
            return new AsyncOperation();
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { if (scene.data != null) Unload(scene.data); return new AsyncOperation(); }
        /// <summary>
        /// SetActiveScene here always returns true and makes any scene active, even an unloaded
        /// one, unlike Unity, which returns false for a scene that is not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { active = scene.data; return true; }

        static void Unload(SceneData s)
        {
            foreach (GameObject go in Engine.AllRoots()) if (go.scene.data == s) Engine.DestroyNow(go);
            s.loaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded.Count > 0 ? loaded[0] : null;
        }

        /// <summary>Runs the loads asked for since the last frame (Unity loads at the next frame).</summary>
        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.op != null && !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                if (p.mode == LoadSceneMode.Single) foreach (SceneData s in loaded.ToArray()) Unload(s);
                var data = new SceneData { name = p.name };
                loaded.Add(data);
                if (p.mode == LoadSceneMode.Single || active == null) active = data;
                building = data;
                // An unregistered name still adds an empty loaded scene here, after a Single load
                // has already unloaded all others, unlike Unity, which logs an error and loads
                // nothing.
                try { if (builders.TryGetValue(p.name, out Action build)) build(); else Debug.LogError("Scene '" + p.name + "' is not registered"); }
                finally { building = null; }
                p.op?.onLoaded();
            }
        }
    }
}

namespace UnityEngine
{
    public partial class AsyncOperation { internal Action onLoaded; }
}
