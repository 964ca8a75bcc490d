// Stand-in for the Unity engine (outside code): Resources, TextAsset, ScriptableObject and
// JsonUtility. Resources come from the folder the host gives Engine.Configure (text files as
// TextAsset, "<name>.asset" JSON files as ScriptableObjects: {"type": "<full type name>", "fields":
// {...}}) or from builders the host registers in Engine.Assets. Missing art (sprites, textures, clips,
// fonts ...) is a blank placeholder; a missing prefab or text is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text { get { return Encoding.UTF8.GetString(_bytes); } }

        public byte[] bytes { get { return _bytes; } }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            instance.SendLifecycle("Awake");
            instance.SendLifecycle("OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal void SendLifecycle(string message)
        {
            for (var t = GetType(); t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void Reset()
        {
            _cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (_cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            var asset = LoadAsset(path, systemTypeInstance);
            if (asset != null) _cache[key] = asset;
            return asset;
        }

        private static Object LoadAsset(string path, Type type)
        {
            var registered = Engine.LoadRegisteredAsset(path, type);
            if (registered != null) return registered;
            var file = FindFile(path);
            if (file != null)
            {
                var asset = LoadFile(file, type);
                if (asset != null) return asset;
            }
            // Unity's Resources.Load gives null for any asset it cannot find, while here a miss on
            // an art type falls through to Placeholder and yields a blank object instead.
            return Placeholder(path, type);
        }

        /// <summary>A blank placeholder for missing art; null for other kinds of asset.</summary>
        internal static Object Placeholder(string path, Type type)
        {
            if (!Engine.IsArtType(type)) return null;
            var art = (Object)Activator.CreateInstance(type, true);
            art.name = Path.GetFileName(path);
            return art;
        }

        private static string FindFile(string path)
        {
            if (Engine.ResourcesFolder == null) return null;
            var full = Path.Combine(Engine.ResourcesFolder, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            // Only the first file with that name, under any extension, is tried, and if its kind
            // does not fit the requested type the load ends in null or a placeholder; Unity
            // instead picks the same-named asset of the requested type.
            var files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            return files.Length > 0 ? files[0] : null;
        }

        internal static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset = null;
            if (ext == ".asset")
            {
                var json = JObject.Parse(File.ReadAllText(file));
                var so = (ScriptableObject)Activator.CreateInstance(Engine.FindType((string)json["type"]), true);
                JsonUtility.FromJsonOverwrite(json["fields"]?.ToString() ?? "{}", so);
                so.SendLifecycle("Awake");
                so.SendLifecycle("OnEnable");
                asset = so;
            }
            else if (Array.IndexOf(TextExtensions, ext) >= 0)
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file));
                texture.name = Path.GetFileNameWithoutExtension(file);
                asset = type == typeof(Sprite) ? (Object)Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
            }
            if (asset == null || !type.IsInstanceOfType(asset)) return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            if (Engine.ResourcesFolder != null)
            {
                var dir = Path.Combine(Engine.ResourcesFolder, path);
                if (Directory.Exists(dir))
                {
                    var files = Directory.GetFiles(dir);
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (var file in files)
                        if (LoadFile(file, typeof(T)) is T t) list.Add(t);
                }
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the cache kept by Load is not cleared, whereas Unity frees
            // assets that nothing references.
            return new AsyncOperation();
        }
    }

    /// <summary>Unity's JSON rules: public fields and [SerializeField] fields, no properties, no
    /// constructor that takes arguments.</summary>
    public static class JsonUtility
    {
        private class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                        // Nested custom classes need no [Serializable] attribute here, unlike
                        // Unity's JsonUtility, which skips fields whose class is not marked with
                        // it.
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) members.Add(f);
                    }
                }
                return members;
            }

            /// <summary>A class without a parameterless constructor is made without running one.</summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            // Newtonsoft also reads top-level arrays and dictionaries here, which Unity's
            // JsonUtility does not support.
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }
    }
}
