using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does what a scene author does in the Unity editor: fills a component's serialized fields.
    /// Unity never leaves a serialized string, list, array or [Serializable] object null; object
    /// references are set here to new child objects that carry the component the field asks for
    /// (wired the same way in turn), and art to blank placeholders. Fields already set are kept.
    /// </summary>
    public static class AutoWire
    {
        public static T Add<T>(GameObject go) where T : Component
        {
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            Fill(component, go.transform, new HashSet<Type>());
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
            building.Remove(type);
        }

        private static object Create(Type type, string name, Transform owner, HashSet<Type> building)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Child(owner, name).gameObject;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner, name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || building.Contains(type)) return null;
                var go = Child(owner, name).gameObject;
                var component = go.AddComponent(type);
                Fill(component, go.transform, building);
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
                return Engine.Placeholder(type, name);
            if (!type.IsValueType && !type.IsAbstract && !type.IsInterface && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && !building.Contains(type))
            {
                var value = Activator.CreateInstance(type);
                Fill(value, owner, building);
                return value;
            }
            return null;
        }

        private static Transform Child(Transform owner, string name)
        {
            var go = new GameObject(name.TrimStart('_'), typeof(RectTransform));
            go.transform.SetParent(owner, false);
            return go.transform;
        }
    }
}
