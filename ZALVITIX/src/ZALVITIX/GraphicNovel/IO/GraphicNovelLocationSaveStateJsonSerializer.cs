/*
 * Writes a GraphicNovelLocationSaveState as its saved entity ID and current zone ID.
 * GraphicNovelLocationSaveStateJsonDeserializer reads the same two keys back.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class GraphicNovelLocationSaveStateJsonSerializer
        : BaseJsonSerializer<GraphicNovelLocationSaveState>
    {
        protected override string GetJsonType()
        {
            return "graphic-novel-location-save-state";
        }

        protected override void WriteJson(GraphicNovelLocationSaveState instance, JObject json, IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
            json.Add("currentZoneId", instance.CurrentZoneID);
        }
    }
}
