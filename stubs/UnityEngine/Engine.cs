// Stand-in for the Unity engine (outside code): the player loop. Not a Unity type: the host and the
// tests drive it (Configure, Frame, RunFor, Reset). It sends the lifecycle messages in Unity's
// order (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), runs coroutines and
// invokes, advances Time and destroys objects at the end of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static bool _inEndOfFrame;

        /// <summary>Seconds of game time that one Frame() advances when no time is given.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Exceptions thrown by game code that the loop caught and logged, as Unity does.</summary>
        public static readonly List<Exception> CaughtExceptions = new List<Exception>();

        /// <summary>Folder that holds persistentDataPath, PlayerPrefs and temporaryCachePath.</summary>
        public static string DataFolder { get; private set; }

        public static string ResourcesFolder { get; private set; }

        public static string StreamingAssetsFolder { get; private set; }

        /// <summary>Builders for prefabs and other assets by Resources path (or bundle asset name).</summary>
        public static readonly Dictionary<string, Func<Object>> Assets = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Handler for calls that the code makes through AndroidJavaObject (the native app).</summary>
        public static Func<string, string, object[], object> AndroidCall;

        public static void Configure(string dataFolder, string resourcesFolder, string streamingAssetsFolder)
        {
            DataFolder = dataFolder;
            ResourcesFolder = resourcesFolder;
            StreamingAssetsFolder = streamingAssetsFolder;
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.Load();
        }

        /// <summary>Destroys every object and clears the loop, time and registries (between tests).</summary>
        public static void Reset()
        {
            foreach (var go in _objects.ToArray())
                if (go.transform != null && go.transform.parent == null) DestroyNow(go);
            _objects.Clear();
            _pendingStart.Clear();
            _started.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            CaughtExceptions.Clear();
            Assets.Clear();
            AndroidCall = null;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            AssetBundle.Reset();
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            Frame(FrameTime);
        }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManager.RunPendingLoads();
            RunPendingStarts();
            foreach (var mb in Behaviours())
                if (mb.isActiveAndEnabled && _started.Contains(mb)) Send(mb, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (var mb in Behaviours())
                if (mb.isActiveAndEnabled && _started.Contains(mb)) Send(mb, "LateUpdate");
            _inEndOfFrame = true;
            RunCoroutines(true);
            _inEndOfFrame = false;
            ProcessDestroyQueue();
            Input.EndFrame();
            Time.EndFrame();
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            do Frame(); while (Time.unscaledTime < end - 0.0001f);
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame();
            return condition();
        }

        /// <summary>What the native app does with UnityPlayer.UnitySendMessage: calls a method of the
        /// active GameObject with that name, with a string argument.</summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            var go = GameObject.Find(objectName);
            if (go == null)
            {
                Debug.LogError("UnitySendMessage: object " + objectName + " not found");
                return;
            }
            go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Runs one OnGUI pass over the active behaviours and returns what it showed.</summary>
        public static List<string> DrawGUI()
        {
            GUI.Drawn.Clear();
            foreach (var mb in Behaviours())
                if (mb.isActiveAndEnabled) Send(mb, "OnGUI");
            return new List<string>(GUI.Drawn);
        }

        /// <summary>Sends OnApplicationPause / OnApplicationFocus / OnApplicationQuit to every behaviour.</summary>
        public static void ApplicationEvent(string message, object argument = null)
        {
            foreach (var mb in Behaviours())
                if (mb.isActiveAndEnabled) Send(mb, message, argument);
        }

        #region objects and scenes

        private static int _assetScope;

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
            go._sceneData = _assetScope > 0 ? null : SceneManager.SceneForNewObjects;
        }

        /// <summary>Runs a builder whose GameObjects are assets (prefabs): in no scene, with no lifecycle
        /// until they are instantiated.</summary>
        public static T BuildAsset<T>(Func<T> builder)
        {
            _assetScope++;
            try
            {
                return builder();
            }
            finally
            {
                _assetScope--;
            }
        }

        internal static Object LoadRegisteredAsset(string path, Type type)
        {
            if (!Assets.TryGetValue(path, out Func<Object> builder)) return null;
            var asset = BuildAsset(builder);
            if (asset is GameObject go && type != typeof(GameObject) && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>A blank placeholder for missing art of the given type (null for other kinds).</summary>
        public static Object Placeholder(Type type, string name)
        {
            return Resources.Placeholder(name, type);
        }

        /// <summary>Art (sprites, textures, clips, fonts, materials ...): the kinds of asset that are
        /// missing from the repository and stand as blank placeholders.</summary>
        internal static bool IsArtType(Type type)
        {
            return type.Assembly == typeof(Engine).Assembly && type != typeof(Object) && type != typeof(GameObject)
                && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
        }

        internal static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName);
                if (type != null) return type;
            }
            throw new TypeLoadException("Type " + fullName + " not found");
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in _objects.ToArray())
                if (!go._destroyed && go._sceneData != null && go._sceneData.isLoaded) yield return go;
        }

        internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
        {
            foreach (var go in SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static List<GameObject> Roots(Scene.Data scene)
        {
            var list = new List<GameObject>();
            foreach (var go in _objects)
                if (!go._destroyed && go._sceneData == scene && go.transform.parent == null) list.Add(go);
            return list;
        }

        internal static void RootChanged(GameObject go, bool isRoot)
        {
            if (isRoot && go._sceneData != null && !go._sceneData.isLoaded) go._sceneData = SceneManager.SceneForNewObjects;
        }

        internal static int RootIndex(GameObject go)
        {
            return Roots(go._sceneData).IndexOf(go);
        }

        internal static IEnumerable<GameObject> Subtree(GameObject root, bool includeInactive)
        {
            if (root == null || (!includeInactive && !root.activeInHierarchy)) yield break;
            yield return root;
            foreach (var child in root.transform._children.ToArray())
                foreach (var go in Subtree(child.gameObject, includeInactive))
                    yield return go;
        }

        internal static string PathOf(GameObject go)
        {
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
            return path;
        }

        private static bool IsLive(GameObject go)
        {
            return go != null && go._sceneData != null && go._sceneData.isLoaded && go.activeInHierarchy;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in _objects.ToArray())
                if (IsLive(go))
                    foreach (var c in go._components)
                        if (c is MonoBehaviour mb && !mb._destroyed) list.Add(mb);
            return list;
        }

        #endregion

        #region lifecycle

        internal static void ComponentAdded(Component c)
        {
            if (IsLive(c.gameObject)) Wake(c);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = IsLive(go);
            if (isActive == wasActive) return;
            foreach (var g in Subtree(go, true))
            {
                if (g != go && !g.activeSelf) continue;
                foreach (var c in g._components.ToArray())
                {
                    if (c._destroyed) continue;
                    if (isActive) Wake(c);
                    else if (c is Behaviour b && b.enabled && c._awoken) Send(b, "OnDisable");
                }
            }
            if (!isActive)
                _coroutines.RemoveAll(co => co.owner != null && co.owner.gameObject != null && !co.owner.gameObject.activeInHierarchy);
        }

        /// <summary>Sends Awake and OnEnable to the components of objects that are already live
        /// (a scene's objects after its builder has run).</summary>
        internal static void WakeAll(IEnumerable<GameObject> roots)
        {
            foreach (var root in roots)
                foreach (var g in Subtree(root, false))
                    foreach (var c in g._components.ToArray())
                        if (!c._destroyed && !c._awoken) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!c._awoken)
            {
                c._awoken = true;
                if (c is MonoBehaviour mb0) Send(mb0, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c._destroyed && IsLive(c.gameObject))
            {
                Send(b, "OnEnable");
                if (b is MonoBehaviour mb && !_started.Contains(mb) && !_pendingStart.Contains(mb)) _pendingStart.Add(mb);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b._awoken || !IsLive(b.gameObject)) return;
            if (b.enabled) Wake(b);
            else Send(b, "OnDisable");
        }

        private static void RunPendingStarts()
        {
            while (_pendingStart.Count > 0)
            {
                var batch = _pendingStart.ToArray();
                _pendingStart.Clear();
                foreach (var mb in batch)
                {
                    if (mb._destroyed || _started.Contains(mb)) continue;
                    if (!mb.isActiveAndEnabled)
                        continue;
                    _started.Add(mb);
                    Send(mb, "Start");
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f && _inEndOfFrame) DestroyNow(obj);
            else _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroyQueue()
        {
            var due = _destroyQueue.FindAll(e => e.Value <= Time.time);
            _destroyQueue.RemoveAll(e => e.Value <= Time.time);
            foreach (var e in due) DestroyNow(e.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                bool live = IsLive(go);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go._components.ToArray()) DestroyComponent(c, live);
                if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
                _objects.Remove(go);
                go.OnDestroyed();
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                bool live = IsLive(c.gameObject);
                DestroyComponent(c, live);
                c.gameObject._components.Remove(c);
            }
            else
            {
                obj.OnDestroyed();
            }
        }

        private static void DestroyComponent(Component c, bool live)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (live && mb.enabled && mb._awoken) Send(mb, "OnDisable");
                if (mb._awoken) Send(mb, "OnDestroy");
                _coroutines.RemoveAll(co => co.owner == mb);
                _invokes.RemoveAll(i => i.target == mb);
                _pendingStart.Remove(mb);
                _started.Remove(mb);
            }
            c.OnDestroyed();
        }

        #endregion

        #region messages

        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            if (_methods.TryGetValue(key, out MethodInfo method)) return method;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        method = m;
                        break;
                    }
                }
                if (method != null) break;
            }
            _methods[key] = method;
            return method;
        }

        private static object Call(MonoBehaviour target, MethodInfo method, object argument)
        {
            try
            {
                var args = method.GetParameters().Length == 0 ? new object[0] : new[] { argument };
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                CaughtExceptions.Add(e.InnerException);
                return null;
            }
        }

        private static void Send(Behaviour target, string message, object argument = null)
        {
            var mb = target as MonoBehaviour;
            if (mb == null) return;
            var method = FindMethod(mb.GetType(), message);
            if (method == null) return;
            var result = Call(mb, method, argument);
            if (result is IEnumerator routine && (message == "Start" || message == "OnEnable" || message == "Awake"))
                StartCoroutine(mb, routine, null);
        }

        internal static bool SendMessageTo(MonoBehaviour target, string message, object argument)
        {
            var method = FindMethod(target.GetType(), message);
            if (method == null) return false;
            var result = Call(target, method, argument);
            if (result is IEnumerator routine) StartCoroutine(target, routine, null);
            return true;
        }

        internal static object InvokeMethod(MonoBehaviour target, string methodName, object[] args)
        {
            var method = FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Method " + methodName + " not found on " + target.GetType().Name);
                return null;
            }
            return Call(target, method, args.Length > 0 ? args[0] : null);
        }

        #endregion

        #region coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            if (routine == null) return co;
            if (owner != null && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            co.wait = null;
            co.resumeFrame = Time.frameCount + 1;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    CaughtExceptions.Add(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = current;
                if (current is WaitForSeconds w) co.resumeTime = Time.time + w.m_Seconds;
                return;
            }
            Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            _coroutines.Remove(co);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (Time.frameCount < co.resumeFrame) return false;
            switch (co.wait)
            {
                case WaitForSeconds w:
                    return Time.time >= co.resumeTime;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.done || !_coroutines.Contains(co)) continue;
                if (co.owner != null && (co.owner._destroyed || !co.owner.gameObject.activeInHierarchy))
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co != null) Finish(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in _coroutines.ToArray())
                if (co.owner == owner && co.routine == routine) Finish(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (var co in _coroutines.ToArray())
                if (co.owner == owner && co.methodName == methodName) Finish(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines.ToArray())
                if (co.owner == owner) Finish(co);
        }

        private class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            _invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            _invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return _invokes.Exists(i => i.target == target && (method == null || i.method == method));
        }

        private static void RunInvokes()
        {
            foreach (var entry in _invokes.ToArray())
            {
                if (!_invokes.Contains(entry) || entry.due > Time.time) continue;
                if (entry.target._destroyed)
                {
                    _invokes.Remove(entry);
                    continue;
                }
                if (entry.repeat > 0f) entry.due += entry.repeat;
                else _invokes.Remove(entry);
                if (entry.target.isActiveAndEnabled || entry.repeat <= 0f) InvokeMethod(entry.target, entry.method, new object[0]);
            }
        }

        #endregion

        #region instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var cloneRoot = CloneHierarchy(sourceGo, map);
            foreach (var pair in map)
                if (pair.Key is Component src) CopyFields(src, pair.Value, map);
            cloneRoot.name = sourceGo.name + "(Clone)";
            var scene = parent != null ? parent.gameObject._sceneData : SceneManager.SceneForNewObjects;
            cloneRoot.SetScene(scene);
            foreach (var go in Subtree(cloneRoot, true)) _objects.Add(go);
            if (parent != null)
            {
                cloneRoot.transform._parent = parent;
                parent._children.Add(cloneRoot.transform);
            }
            if (IsLive(cloneRoot))
                foreach (var g in Subtree(cloneRoot, false))
                    foreach (var c in g._components.ToArray())
                        if (!c._destroyed) Wake(c);
            return original is GameObject ? (Object)cloneRoot : map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActiveRaw(source.activeSelf);
            map[source] = go;
            foreach (var c in source._components)
            {
                if (c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddComponentInternal(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform._children)
            {
                var childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        private static bool IsStubType(Type t)
        {
            return t.Assembly == typeof(Engine).Assembly;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool serialized = IsStubType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || !IsSerializableType(f.FieldType, IsStubType(t))) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map, IsStubType(t)));
                }
            }
        }

        private static bool IsSerializableType(Type type, bool stub)
        {
            if (stub) return !typeof(Delegate).IsAssignableFrom(type);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return IsSerializableType(type.GetElementType(), false);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(type.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
            return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && IsStubType(type));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool stub)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (value is Events.UnityEventBase) return Activator.CreateInstance(type);
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, stub), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map, stub));
                return copy;
            }
            if (stub && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }

        #endregion
    }
}
