using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class TextMarkerJsonDeserializer : IJsonDeserializer<IMarker> {
        public IMarker FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string value = json.Value<string>(Keys.Json.Marker.Value);
            // Lower-cased title; saved markers with an empty title have none.
            string title = json.Value<string>(Keys.Json.Title)?.ToLower();

            return new TextMarker(id, title, value);
        }
    }
}
