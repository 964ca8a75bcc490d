/*
 * Writes only a chapter's ID, number and current state, which are the three keys
 * ChapterSaveStateMetadataJsonDeserializer reads back. No episode data is written.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class ChapterSaveStateMetadataJsonSerializer : BaseJsonSerializer<ChapterSaveStateMetadata>
    {
        protected override string GetJsonType()
        {
            return "chapter-save-state-metadata";
        }

        protected override void WriteJson(ChapterSaveStateMetadata instance, JObject json, IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
            json.Add("chapterNumber", instance.ChapterNumber);
            json.Add("currentState", instance.CurrentState);
        }
    }
}
