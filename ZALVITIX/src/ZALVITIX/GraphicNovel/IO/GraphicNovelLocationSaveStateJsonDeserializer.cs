/*
 * Restores a GraphicNovelLocationSaveState from the two keys its serializer writes, the saved
 * entity ID and the current zone ID. The result is returned typed as ISaveStateItem.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class GraphicNovelLocationSaveStateJsonDeserializer
        : IJsonDeserializer<ISaveStateItem>
    {
        public ISaveStateItem FromJson(JToken json)
        {
            var saveState = new GraphicNovelLocationSaveState();
            saveState.SavedEntityID = json.Value<string>("savedEntityId");
            saveState.CurrentZoneID = json.Value<string>("currentZoneId");

            return saveState;
        }
    }
}
