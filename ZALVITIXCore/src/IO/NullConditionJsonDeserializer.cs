/*
 * Builds a NullCondition that carries only the id read from the JSON.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class NullConditionJsonDeserializer : IJsonDeserializer<ICondition> {
        public ICondition FromJson(JToken json) {
            return new NullCondition(json.Value<string>(Keys.Json.ID));
        }
    }
}
