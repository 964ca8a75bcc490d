using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does what a scene author does in the Unity editor: fills a component's serialized fields.
    /// Unity never leaves a serialized string, list, array or [Serializable] object null; object
    /// references are set here to new child objects that carry the component the field asks for
    /// (wired the same way in turn; the owner's main canvas group goes on the owner itself, so that
    /// it hides the owner's content; a button gets an image to tint), and art to blank placeholders. Fields
    /// already set are kept.
    /// </summary>
    public static class AutoWire
    {
        /// <summary>Types that live in a scene of their own and are found at run time, never made here.</summary>
        public static readonly HashSet<Type> Skipped = new HashSet<Type>();

        /// <summary>What a scene author adds beside a component of a type: the parts its code looks
        /// up with GetComponent, which no field names.</summary>
        public static readonly Dictionary<Type, Action<Component>> Extras = new Dictionary<Type, Action<Component>>();

        /// <summary>Canvas-group fields that fade the owner itself; other groups are parts of it.</summary>
        private static readonly HashSet<string> OwnerGroups = new HashSet<string> { "canvasgroup", "maincanvasgroup" };

        /// <summary>The placeholder art handed out, by kind and field name.</summary>
        public static readonly Dictionary<string, UnityEngine.Object> Art = new Dictionary<string, UnityEngine.Object>();

        public static T Add<T>(GameObject go) where T : Component
        {
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            Fill(component, go.transform, new HashSet<Type>());
            if (Extras.TryGetValue(typeof(T), out Action<Component> extra)) extra(component);
            return component;
        }

        public static void Fill(object target, Transform owner)
        {
            Fill(target, owner, new HashSet<Type>());
        }

        private static void Fill(object target, Transform owner, HashSet<Type> building)
        {
            var type = target.GetType();
            if (!building.Add(type)) return;
            for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) continue;
                    if (field.GetValue(target) is object current && !(current is UnityEngine.Object o && o == null)) continue;
                    var value = Create(field.FieldType, field.Name, owner, building);
                    if (value != null) field.SetValue(target, value);
                }
            }
            GroupParts(target, owner);
            building.Remove(type);
        }

        /// <summary>A canvas group "_xCanvasGroup" of a part holds the owner's parts "_x..."; a
        /// "_contentCanvasGroup" holds all the others.</summary>
        private static void GroupParts(object target, Transform owner)
        {
            var fields = new List<FieldInfo>();
            for (var t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            foreach (var groupField in fields)
            {
                var prefix = groupField.Name.TrimStart('_');
                if (groupField.FieldType != typeof(CanvasGroup) || !prefix.EndsWith("CanvasGroup", StringComparison.OrdinalIgnoreCase)) continue;
                prefix = prefix.Substring(0, prefix.Length - "CanvasGroup".Length);
                var group = groupField.GetValue(target) as CanvasGroup;
                if (prefix.Length == 0 || group == null || group.transform.parent != owner) continue;
                foreach (var field in fields)
                {
                    var part = PartOf(field.GetValue(target));
                    if (field != groupField && part != null && part.parent == owner && (prefix == "content" || field.Name.TrimStart('_').StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                        part.SetParent(group.transform, false);
                }
            }
        }

        private static Transform PartOf(object value)
        {
            if (value is GameObject go && go != null) return go.transform;
            if (value is Component c && c != null) return c.transform;
            return null;
        }

        private static object Create(Type type, string name, Transform owner, HashSet<Type> building)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            // A prefab is an asset outside the scene.
            if (owner != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                return Engine.BuildAsset(() => Create(type, name, null, building));
            if (type == typeof(GameObject)) return Child(owner, name).gameObject;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner, name);
            if (type == typeof(CanvasGroup) && OwnerGroups.Contains(name.TrimStart('_').ToLowerInvariant()))
                return owner.GetComponent<CanvasGroup>() ?? owner.gameObject.AddComponent<CanvasGroup>();
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) type = ConcreteType(type);
                if (type == null || building.Contains(type) || Skipped.Contains(type)) return null;
                var go = Child(owner, name).gameObject;
                var component = go.AddComponent(type);
                if (component is Selectable selectable && selectable.targetGraphic == null)
                    selectable.targetGraphic = go.GetComponent<Graphic>() ?? go.AddComponent<Image>();
                Fill(component, go.transform, building);
                if (Extras.TryGetValue(type, out Action<Component> extra)) extra(component);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract || building.Contains(type)) return null;
                var asset = ScriptableObject.CreateInstance(type);
                Fill(asset, owner, building);
                return asset;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                // Fields of one name and kind refer to one asset (the project's mixer, say).
                var key = type.FullName + "/" + name;
                if (!Art.TryGetValue(key, out UnityEngine.Object art)) Art[key] = art = Engine.Placeholder(type, name);
                return art;
            }
            if (!type.IsValueType && !type.IsAbstract && !type.IsInterface && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && !building.Contains(type))
            {
                var value = Activator.CreateInstance(type);
                Fill(value, owner, building);
                return value;
            }
            return null;
        }

        /// <summary>The one concrete class of an abstract component type, if there is exactly one.</summary>
        private static Type ConcreteType(Type abstractType)
        {
            Type found = null;
            foreach (var t in abstractType.Assembly.GetTypes())
            {
                if (t.IsAbstract || t.IsGenericTypeDefinition || !abstractType.IsAssignableFrom(t)) continue;
                if (found != null) return null;
                found = t;
            }
            return found;
        }

        private static Transform Child(Transform owner, string name)
        {
            var go = new GameObject(name.TrimStart('_'), typeof(RectTransform));
            if (owner != null) go.transform.SetParent(owner, false);
            return go.transform;
        }
    }
}
