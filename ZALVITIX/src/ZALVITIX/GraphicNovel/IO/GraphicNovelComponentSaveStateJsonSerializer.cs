/*
 * Writes a GraphicNovelComponentSaveState as its saved entity ID and current message ID.
 * GraphicNovelComponentSaveStateJsonDeserializer reads the same two keys back.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class GraphicNovelComponentSaveStateJsonSerializer
        : BaseJsonSerializer<GraphicNovelComponentSaveState>
    {
        protected override string GetJsonType()
        {
            return "graphic-novel-component-save-state";
        }

        protected override void WriteJson(GraphicNovelComponentSaveState instance, JObject json, IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
            json.Add("currentMessageId", instance.CurrentMessageID);
        }
    }
}
