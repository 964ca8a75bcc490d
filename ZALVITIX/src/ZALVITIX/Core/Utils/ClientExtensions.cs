using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace ZALVITIX.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Short form of string.Format with this string as the format.
        /// </summary>
        public static string F(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }

    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the value under the lower-case (invariant) form of the key; throws if that key is
        /// already present.
        /// </summary>
        public static void AddWithLowerKey<T>(this Dictionary<string, T> dictionary, string key, T value)
        {
            dictionary.Add(key.ToLowerInvariant(), value);
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// The type name followed by "Name: value" for each public field, and for each public
        /// property too when includeProperties is set, one per line.
        /// </summary>
        public static string PrintClass(this object obj, bool includeProperties)
        {
            var builder = new StringBuilder(obj.GetType().Name);
            foreach (var field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                builder.AppendLine().Append(field.Name).Append(": ").Append(field.GetValue(obj));
            }

            if (includeProperties)
            {
                foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        builder.AppendLine().Append(property.Name).Append(": ").Append(property.GetValue(obj, null));
                    }
                }
            }

            return builder.ToString();
        }
    }
}
