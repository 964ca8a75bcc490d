/*
 * Builds a NullMarker from the JSON's id and title, keeping the title in the case it was stored.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class NullMarkerJsonDeserializer : IJsonDeserializer<IMarker> {
        public IMarker FromJson(JToken json) {
            var id = json.Value<string>(Keys.Json.ID);
            var title = json.Value<string>(Keys.Json.Title);

            return new NullMarker(id, title);
        }
    }
}
