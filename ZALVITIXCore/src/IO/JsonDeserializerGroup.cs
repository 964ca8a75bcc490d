/*
 * Dispatches JSON to one of several registered deserializers, chosen by a type string. The type
 * comes from the JSON's type key or from an override function given at construction. An unknown
 * type falls back to an optional null-object deserializer with a warning, or throws
 * NullReferenceException when none was given. The second class follows the same steps but forwards
 * a dependencies object to the chosen deserializer.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Json.Linq;
using UnityEngine;

namespace ZALVITIX.Core.IO {
    /// <summary>
    /// Generic json deserializer group based on Dictionary.
    /// Keys are strings equal to 'type' in the json. The values
    /// are the actual deserializers.
    /// </summary>
    public class JsonDeserializerGroup<T> : IJsonDeserializerGroup<T> where T : class {
        /// <summary>
        /// When set, this function decides the type string instead of the type key.
        /// </summary>
        private readonly Func<JToken, string> _getJsonTypeOverride;
        private readonly Dictionary<string, IJsonDeserializer<T>> _deserializers;
        /// <summary>
        /// Optional fallback for types with no registered deserializer; leaving it null makes
        /// unknown types throw.
        /// </summary>
        private readonly IJsonDeserializer<T> _nullObjectDeserializer;

        public JsonDeserializerGroup(IJsonDeserializer<T> nullObjectDeserializer = null, Func<JToken, string> getJsonTypeOverride = null) {
            _nullObjectDeserializer = nullObjectDeserializer;
            _getJsonTypeOverride = getJsonTypeOverride;
            _deserializers = new Dictionary<string, IJsonDeserializer<T>>();
        }

        /// <summary>
        /// Registering a key twice keeps the last deserializer and logs a warning naming both.
        /// </summary>
        public void SetDeserializer(string key, IJsonDeserializer<T> deserializer) {
            if (_deserializers.ContainsKey(key)) {
                Debug.LogWarning($"Overriding deserializer for key: {key}, {_deserializers[key]} --> {deserializer}");
            }
            _deserializers[key] = deserializer;
        }

        /// <summary>
        /// A type string with a deserializer registered under it, such as "a", goes straight to
        /// that deserializer; a type with none goes to the fallback or throws.
        /// </summary>
        public T FromJson(JToken json) {
            var moduleType = GetType(json);
            var deserializer = GetDeserializer(moduleType);

            if(deserializer == null) {
                if(_nullObjectDeserializer != null) {
                    Debug.LogWarningFormat("Could not find a deserializer for the type name {0}: returning null object", moduleType);
                    return _nullObjectDeserializer.FromJson(json);
                } else {
                    throw new NullReferenceException(string.Format("Could not find a deserializer for the type name {0}!", moduleType));
                }
            } else {
                return deserializer.FromJson(json);
            }
        }

        /// <summary>
        /// Returns null for an unregistered key instead of throwing. A null key makes
        /// Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public IJsonDeserializer<T> GetDeserializer(string key) {
            IJsonDeserializer<T> deserivalizer;
            _deserializers.TryGetValue(key, out deserivalizer);
            return deserivalizer;
        }

        /// <summary>
        /// The override takes precedence over the type key whenever it was supplied.
        /// </summary>
        private string GetType(JToken json) {
            if(_getJsonTypeOverride != null) {
                return _getJsonTypeOverride(json);
            } else {
                return json.Value<string>(Keys.Json.Type);
            }
        }
    }

    /// <summary>
    /// Generic json deserializer group based on Dictionary.
    /// Keys are strings equal to 'type' in the json. The values
    /// are the actual deserializers.
    /// Contrary to <see cref="JsonDeserializerGroup"/> the
    /// dependencies get passed as additional parameters to the deserializer.
    /// </summary>
    public class JsonDeserializerGroup<T, TDependencies> : IJsonDeserializerGroup<T, TDependencies> where T : class {
        /// <summary>
        /// Same role as in the single-type group: an optional function that chooses the type
        /// string.
        /// </summary>
        private readonly Func<JToken, string> _getJsonTypeOverride;
        private readonly Dictionary<string, IJsonDeserializer<T, TDependencies>> _deserializers;
        /// <summary>
        /// Fallback for unknown types; it gets the same dependencies a registered deserializer
        /// would.
        /// </summary>
        private readonly IJsonDeserializer<T, TDependencies> _nullObjectDeserializer;

        public JsonDeserializerGroup(IJsonDeserializer<T, TDependencies> nullObjectDeserializer = null, Func<JToken, string> getJsonTypeOverride = null) {
            _nullObjectDeserializer = nullObjectDeserializer;
            _getJsonTypeOverride = getJsonTypeOverride;
            _deserializers = new Dictionary<string, IJsonDeserializer<T, TDependencies>>();
        }

        /// <summary>
        /// Same overwrite rule: the last registration for a key wins, with a warning.
        /// </summary>
        public void SetDeserializer(string key, IJsonDeserializer<T, TDependencies> deserializer) {
            if (_deserializers.ContainsKey(key)) {
                Debug.LogWarning($"Overriding deserializer for key: {key}, {_deserializers[key]} --> {deserializer}");
            }
            _deserializers[key] = deserializer;
        }

        /// <summary>
        /// The dependencies object is passed unchanged to whichever deserializer is chosen,
        /// fallback included; it plays no part in choosing the type.
        /// </summary>
        public T FromJson(JToken json, TDependencies dependencies) {
            var moduleType = GetType(json);
            var deserializer = GetDeserializer(moduleType);

            if(deserializer == null) {
                if(_nullObjectDeserializer != null) {
                    Debug.LogWarningFormat("Could not find a deserializer for the type name {0}: returning null object", moduleType);
                    return _nullObjectDeserializer.FromJson(json, dependencies);
                } else {
                    throw new NullReferenceException(string.Format("Could not find a deserializer for the type name {0}!", moduleType));
                }
            } else {
                return deserializer.FromJson(json, dependencies);
            }
        }

        /// <summary>
        /// Returns null for an unregistered key, so FromJson can take the fallback path.
        /// </summary>
        public IJsonDeserializer<T, TDependencies> GetDeserializer(string key) {
            IJsonDeserializer<T, TDependencies> deserializer;
            _deserializers.TryGetValue(key, out deserializer);
            return deserializer;
        }

        private string GetType(JToken json) {
            if(_getJsonTypeOverride != null) {
                return _getJsonTypeOverride(json);
            } else {
                return json.Value<string>(Keys.Json.Type);
            }
        }
    }
}
