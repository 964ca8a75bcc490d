/*
 * Builds a NullFeedback that carries only the id read from the JSON.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class NullFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        public IFeedback FromJson(JToken json) {
            return new NullFeedback(json.Value<string>(Keys.Json.ID));
        }
    }
}
