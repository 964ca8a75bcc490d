using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class KeyMarkerJsonDeserializer : IJsonDeserializer<IMarker> {
        public IMarker FromJson(JToken json) {
            var id = json.Value<string>(Keys.Json.ID);
            var value = json.Value<bool>(Keys.Json.Marker.Value);
            // Lower-cased title; saved markers with an empty title have none.
            var title = json.Value<string>(Keys.Json.Title)?.ToLower();

            return new KeyMarker(id, title, value);
        }
    }
}
