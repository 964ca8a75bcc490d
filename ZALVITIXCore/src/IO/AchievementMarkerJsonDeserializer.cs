/*
 * Builds an achievement marker from one marker JSON object. It reads the id, a boolean unlock
 * value, a lower-cased title, title and description text ids, an image asset id and an unlocked-at
 * node id.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AchievementMarkerJsonDeserializer : IJsonDeserializer<IMarker> {
        public IMarker FromJson(JToken json) {
            var id = json.Value<string>(Keys.Json.ID);
            var unlockValue = json.Value<bool>(Keys.Json.Marker.Value);
            var title = json.Value<string>(Keys.Json.Title).ToLower();
            var titleId = json.Value<string>(Keys.Json.Marker.TitleID);
            var descriptionId = json.Value<string>(Keys.Json.Marker.DescriptionID);
            var assetId = json.Value<string>("imageId");
            var unlockedAtNodeId = json.Value<string>(Keys.Json.Marker.UnlockedAtNodeId);

            // The constructor takes the title before the unlock value, the reverse of the order
            // the keys were read in.
            return new AchievementMarker(id, title, unlockValue, titleId, descriptionId, assetId, unlockedAtNodeId);
        }
    }
}
