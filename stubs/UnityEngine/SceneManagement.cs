// Stand-in for the Unity engine (outside code): scenes. Engine scenes are not files here: the host
// registers a builder per scene (name and build index) that creates the scene's root objects.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal sealed class Data
        {
            public string name;
            public string path;
            public int buildIndex = -1;
            public bool isLoaded;
        }

        internal static readonly Data DontDestroyOnLoadScene = new Data { name = "DontDestroyOnLoad", isLoaded = true };

        internal readonly Data data;

        internal Scene(Data data)
        {
            this.data = data;
        }

        public string name { get { return data?.name; } }
        public string path { get { return data?.path; } }
        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public bool IsValid() { return data != null; }

        public static bool operator ==(Scene a, Scene b) { return ReferenceEquals(a.data, b.data); }
        public static bool operator !=(Scene a, Scene b) { return !ReferenceEquals(a.data, b.data); }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return data != null ? data.GetHashCode() : 0; }
    }

    public static class SceneManager
    {
        /// <summary>Scenes the host can load: name, build index and the builder that creates the roots.</summary>
        private static readonly List<KeyValuePair<Scene.Data, Action>> _registered = new List<KeyValuePair<Scene.Data, Action>>();
        private static readonly List<Scene.Data> _loaded = new List<Scene.Data>();
        private static readonly List<Action> _pending = new List<Action>();
        private static Scene.Data _active;
        private static Scene.Data _building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Stand-in API (not Unity's): registers a scene that LoadScene can load.</summary>
        public static void RegisterScene(string name, int buildIndex, Action builder)
        {
            _registered.RemoveAll(r => r.Key.name == name);
            _registered.Add(new KeyValuePair<Scene.Data, Action>(new Scene.Data { name = name, buildIndex = buildIndex, path = "Assets/Scenes/" + name + ".unity" }, builder));
        }

        internal static Scene.Data SceneForNewObjects
        {
            get
            {
                if (_building != null) return _building;
                if (_active == null)
                {
                    _active = new Scene.Data { name = "Untitled", isLoaded = true };
                    _loaded.Add(_active);
                }
                return _active;
            }
        }

        internal static void Reset()
        {
            _loaded.Clear();
            _pending.Clear();
            _active = null;
            _building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        internal static void RunPendingLoads()
        {
            var pending = _pending.ToArray();
            _pending.Clear();
            foreach (var load in pending) load();
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneForNewObjects);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded) return false;
            var old = _active;
            _active = scene.data;
            activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(_loaded.Find(s => s.name == name));
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(_loaded.Find(s => s.buildIndex == buildIndex));
        }

        private static KeyValuePair<Scene.Data, Action> Find(string name, int buildIndex)
        {
            var entry = _registered.Find(r => name != null ? r.Key.name == name || r.Key.path == name : r.Key.buildIndex == buildIndex);
            // Unity logs this message as an error and loads nothing instead of throwing; here the
            // ArgumentException reaches the caller of LoadScene or LoadSceneAsync.
            if (entry.Key == null) throw new ArgumentException("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
            return entry;
        }

        private static Scene Load(KeyValuePair<Scene.Data, Action> entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in _loaded.ToArray()) Unload(scene);
            }
            var data = new Scene.Data { name = entry.Key.name, buildIndex = entry.Key.buildIndex, path = entry.Key.path };
            _loaded.Add(data);
            _building = data;
            try
            {
                entry.Value?.Invoke();
            }
            finally
            {
                _building = null;
            }
            data.isLoaded = true;
            if (mode == LoadSceneMode.Single || _active == null) _active = data;
            Engine.WakeAll(Engine.Roots(data));
            sceneLoaded?.Invoke(new Scene(data), mode);
            return new Scene(data);
        }

        private static void Unload(Scene.Data scene)
        {
            foreach (var root in Engine.Roots(scene)) Engine.DestroyNow(root);
            scene.isLoaded = false;
            _loaded.Remove(scene);
            if (_active == scene) _active = _loaded.Count > 0 ? _loaded[0] : null;
            sceneUnloaded?.Invoke(new Scene(scene));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var entry = Find(sceneName, -1);
            _pending.Add(() => Load(entry, mode));
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var entry = Find(null, sceneBuildIndex);
            _pending.Add(() => Load(entry, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadAsync(Find(sceneName, -1), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadAsync(Find(null, sceneBuildIndex), mode);
        }

        private static AsyncOperation LoadAsync(KeyValuePair<Scene.Data, Action> entry, LoadSceneMode mode)
        {
            bool loaded = false;
            var op = new AsyncOperation();
            op._isDone = () => loaded;
            op._progress = () => loaded ? 1f : 0.9f;
            Action load = null;
            load = () =>
            {
                if (!op.allowSceneActivation)
                {
                    _pending.Add(load);
                    return;
                }
                Load(entry, mode);
                loaded = true;
            };
            _pending.Add(load);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // The scene is unloaded at once, even when it is the only loaded one, while Unity
            // unloads over later frames and does not unload the last loaded scene.
            if (scene.data != null) Unload(scene.data);
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        }

        public static bool UnloadScene(string sceneName)
        {
            UnloadSceneAsync(sceneName);
            // Always true here, even when no loaded scene has that name; Unity returns false when
            // nothing was unloaded.
            return true;
        }
    }
}
