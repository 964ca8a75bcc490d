/*
 * Wraps a JSON token that has been parsed and checked against a schema. Create is the only way to
 * get an instance. It logs an error and returns null if either string fails to parse with an
 * ArgumentException, or if the JSON does not match the schema.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Json.Schema;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    public class NodeJson
    {
        /// <summary>
        /// Set only by the private constructor, which Create calls only after validation passes.
        /// </summary>
        public JToken ValidJson { get; private set; }

        NodeJson(JToken validJson)
        {
            ValidJson = validJson;
        }

        public static NodeJson Create(string rawJson, string rawSchema)
        {
            JToken json = null;
            try
            {
                json = JToken.Parse(rawJson);
            }
            catch (System.ArgumentException e)
            {
                Debug.LogError($"Could not parse string as a Json! {e.Message}");
                return null;
            }

            JsonSchema jsonSchema = null;
            try
            {
                jsonSchema = JsonSchema.Parse(rawSchema);
            }
            catch (System.ArgumentException e)
            {
                Debug.LogError($"Could not parse Node schema string as a Json! {e.Message}");
                return null;
            }

            if (!json.IsValid(jsonSchema))
            {
                Debug.LogError($"The following Json is not a valid Node Json: {rawJson}");                
                return null;
            }

            return new NodeJson(json);
        }
    }
}
