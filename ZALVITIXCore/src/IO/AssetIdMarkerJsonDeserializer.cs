using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AssetIdMarkerJsonDeserializer : IJsonDeserializer<IMarker> {
        public IMarker FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string assetId = json.Value<string>(Keys.Json.Marker.Value);
            // Titles are lower-cased so lookups by title ignore case; saved markers may have none.
            string title = json.Value<string>(Keys.Json.Title)?.ToLower();

            return new AssetIdMarker(id, title, assetId);
        }
    }
}
