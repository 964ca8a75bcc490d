/*
 * Static helpers that parse JSON text and JSON schemas, validate a parsed token against a schema
 * while logging each violation, and fall back to a default when a nullable value is missing. The
 * string overload of IsJsonValid feeds both parse helpers into the token overload. A text that
 * cannot be parsed therefore surfaces as an exception rather than as a false result.
 */
using System;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Json.Schema;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    public static class JsonUtils
    {
        public static bool IsJsonValid(string rawJson, string rawSchema)
        {
            JToken json = ParseJson(rawJson);
            JsonSchema schema = ParseJsonSchema(rawSchema);

            return IsJsonValid(json, schema);
        }

        public static bool IsJsonValid(JToken json, JsonSchema schema)
        {
            if (json == null)
                throw new ArgumentNullException("json", "json Parameter in IsJsonValid must not be null!");

            if (schema == null)
                throw new ArgumentNullException("schema", "schema Parameter in IsJsonValid must not be null!");

            var isValid = true;

            // Validation does not stop at the first problem. The callback runs once per violation,
            // logs it and clears the flag, so the method returns false if any violation was
            // reported.
            json.Validate(schema, (s, e) =>
            {
                isValid = false;
                Debug.LogError("Json Schema Error: " + e.Message);
            });

            return isValid;
        }

        public static JToken ParseJson(string rawJson)
        {
            JToken json = null;
            
            try
            {
                json = JToken.Parse(rawJson);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Could not parse string as a Json!", ex);
            }
            
            // A null parse result is turned into an exception, so a successful return from this
            // method is never null.
            if (json == null)
                throw new NullReferenceException("Parsed Json is null!");

            return json;
        }

        public static JsonSchema ParseJsonSchema(string rawSchema)
        {
            JsonSchema schema = null;

            try
            {
                schema = JsonSchema.Parse(rawSchema);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException("Could not parse schema string as Json!", ex);
            }
            
            if (schema == null)
                throw new NullReferenceException("Parsed Json Schema is null!");

            return schema;
        }

        /// <summary>
        /// Example: a null value with default 5 logs a warning and returns 5. A value of 3 returns
        /// 3 and logs nothing.
        /// </summary>
        public static T GetNullableValueOrDefault<T>(T? value, T defaultValue) where T : struct
        {
            if (!value.HasValue)
            {
                Debug.LogWarningFormat("has no value from JSON, setting default to {0}", defaultValue.ToString());
                return defaultValue;
            }
            
            return value.Value;
        }
    }
}
