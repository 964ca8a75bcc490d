// Stand-in for FullSerializer's fsSerializer (outside code): maps objects to and from fsData by
// FullSerializer's rules: public fields and public read/write properties ([NonSerialized] left out),
// lists as arrays, dictionaries with simple keys as objects, enums by name, and "$type" (with
// "$content" for values that are not objects) wherever the value's type differs from the declared
// one, so a Dictionary<string, object> gets its ints, strings and lists back as they were.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public class fsSerializer
    {
        private const string TypeKey = "$type";
        private const string ContentKey = "$content";

        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            // Only this untyped form exists here; FullSerializer also offers TrySerialize<T>,
            // which takes the declared type from T.
            try
            {
                data = new fsData(Write(storageType, instance));
                return fsResult.Success;
            }
            catch (Exception e)
            {
                data = null;
                return fsResult.Fail(e.Message);
            }
        }

        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            var status = fsResult.Success;
            try
            {
                result = Read(data.Token, storageType, result, ref status);
                return status;
            }
            catch (Exception e)
            {
                return status + fsResult.Fail(e.Message);
            }
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            object result = instance;
            var status = TryDeserialize(data, typeof(T), ref result);
            if (status.Succeeded) instance = (T)result;
            return status;
        }

        private static JToken Write(Type storageType, object value)
        {
            if (value == null) return JValue.CreateNull();
            var type = value.GetType();
            var data = WriteExact(type, value);
            if (type == storageType || Nullable.GetUnderlyingType(storageType) == type) return data;
            var obj = data as JObject;
            if (obj == null) return new JObject { { TypeKey, type.FullName }, { ContentKey, data } };
            obj.AddFirst(new JProperty(TypeKey, type.FullName));
            return obj;
        }

        private static JToken WriteExact(Type type, object value)
        {
            if (type.IsEnum) return new JValue(value.ToString());
            if (value is string || value is bool || value is char) return new JValue(value);
            if (value is float) return new JValue(double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            if (value is double || value is decimal) return new JValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            if (value is ulong) return new JValue((ulong)value);
            if (type.IsPrimitive) return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is DateTime) return new JValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var valueType = GenericArgument(type, typeof(IDictionary<,>), 1);
                var obj = new JObject();
                foreach (DictionaryEntry entry in dictionary)
                    obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Write(valueType, entry.Value);
                return obj;
            }
            var list = value as IEnumerable;
            if (list != null)
            {
                var itemType = type.IsArray ? type.GetElementType() : GenericArgument(type, typeof(IEnumerable<>), 0);
                var array = new JArray();
                foreach (var item in list) array.Add(Write(itemType, item));
                return array;
            }
            // No converters or callbacks take part in this stub. FullSerializer's registered and
            // [fsObject] converters (such as its Unity Rect, Bounds and AnimationCurve ones),
            // fsISerializationCallbacks and Unity's ISerializationCallbackReceiver have no
            // counterpart here, so such types go through plain reflection.
            var result = new JObject();
            foreach (var member in Members(type))
            {
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                result[member.Name] = field != null ? Write(field.FieldType, field.GetValue(value)) : Write(property.PropertyType, property.GetValue(value));
            }
            return result;
        }

        private static object Read(JToken data, Type storageType, object existing, ref fsResult status)
        {
            var type = storageType;
            var obj = data as JObject;
            if (obj != null && obj[TypeKey] != null && obj[TypeKey].Type == JTokenType.String)
            {
                var named = FindType((string)obj[TypeKey]);
                if (named != null && storageType.IsAssignableFrom(named)) type = named;
                else status += fsResult.Warn("Ignored type \"" + obj[TypeKey] + "\": not found or not a " + storageType);
                if (named != null && named != (existing == null ? null : existing.GetType())) existing = null;
                data = obj[ContentKey] ?? data;
            }
            if (data.Type == JTokenType.Null) return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object)) return ReadUntyped(data);
            if (type.IsEnum) return Enum.Parse(type, (string)data);
            if (type == typeof(string))
            {
                if (data.Type != JTokenType.String) throw new FormatException("Expected a string, found " + data.Type);
                return (string)data;
            }
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(((JValue)data).Value, type, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime)) return DateTime.Parse((string)data, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var keyType = GenericArgument(type, typeof(IDictionary<,>), 0);
                var valueType = GenericArgument(type, typeof(IDictionary<,>), 1);
                var dictionary = (IDictionary)(existing ?? Activator.CreateInstance(type));
                dictionary.Clear();
                foreach (var property in Expect<JObject>(data).Properties())
                {
                    if (property.Name == TypeKey) continue;
                    var key = keyType.IsEnum ? Enum.Parse(keyType, property.Name) : Convert.ChangeType(property.Name, keyType, CultureInfo.InvariantCulture);
                    dictionary[key] = Read(property.Value, valueType, null, ref status);
                }
                return dictionary;
            }
            if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                var itemType = type.IsArray ? type.GetElementType() : GenericArgument(type, typeof(IEnumerable<>), 0);
                var items = Expect<JArray>(data);
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(itemType, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], itemType, null, ref status), i);
                    return array;
                }
                var list = (IList)(existing ?? Activator.CreateInstance(type));
                list.Clear();
                foreach (var item in items) list.Add(Read(item, itemType, null, ref status));
                return list;
            }
            var source = Expect<JObject>(data);
            var instance = existing ?? (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
            foreach (var member in Members(type))
            {
                var value = source[member.Name];
                if (value == null) continue;
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                if (field != null) field.SetValue(instance, Read(value, field.FieldType, field.GetValue(instance), ref status));
                else property.SetValue(instance, Read(value, property.PropertyType, property.GetValue(instance), ref status));
            }
            return instance;
        }

        /// <summary>JSON with no type information into an object slot: numbers, strings and bools as
        /// they are, arrays as List&lt;object&gt;, objects as Dictionary&lt;string, object&gt;.</summary>
        private static object ReadUntyped(JToken data)
        {
            var array = data as JArray;
            if (array != null)
            {
                var list = new List<object>();
                foreach (var item in array) list.Add(item.Type == JTokenType.Null ? null : ReadUntyped(item));
                return list;
            }
            var obj = data as JObject;
            if (obj == null) return ((JValue)data).Value;
            var dictionary = new Dictionary<string, object>();
            foreach (var property in obj.Properties()) dictionary[property.Name] = property.Value.Type == JTokenType.Null ? null : ReadUntyped(property.Value);
            return dictionary;
        }

        private static T Expect<T>(JToken data) where T : JToken
        {
            var result = data as T;
            if (result == null) throw new FormatException("Expected " + (typeof(T) == typeof(JArray) ? "a list" : "an object") + ", found " + data.Type);
            return result;
        }

        private static IEnumerable<MemberInfo> Members(Type type)
        {
            // Takes public fields and public get/set properties only, whereas FullSerializer also
            // takes [SerializeField] and [fsProperty] members, leaves out [fsIgnore] ones and by
            // default skips properties that are not auto-properties.
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!field.IsDefined(typeof(NonSerializedAttribute), true)) yield return field;
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && property.GetGetMethod() != null && property.GetSetMethod() != null) yield return property;
        }

        private static Type GenericArgument(Type type, Type genericInterface, int index)
        {
            foreach (var face in type.GetInterfaces())
                if (face.IsGenericType && face.GetGenericTypeDefinition() == genericInterface) return face.GetGenericArguments()[index];
            return typeof(object);
        }

        private static Type FindType(string name)
        {
            var type = Type.GetType(name);
            if (type != null) return type;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name);
                if (type != null) return type;
            }
            return null;
        }
    }
}
