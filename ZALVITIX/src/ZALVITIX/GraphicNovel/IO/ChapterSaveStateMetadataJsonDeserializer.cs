/*
 * Reads a chapter's ID, chapter number and current state into a new ChapterSaveStateMetadata.
 * Unlike the full chapter deserializer, it ignores episode data, and it returns a new object on
 * every call.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.IO;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class ChapterSaveStateMetadataJsonDeserializer : IJsonDeserializer<ChapterSaveStateMetadata>
    {
        public ChapterSaveStateMetadata FromJson(JToken json)
        {
            var savedEntityId = json.Value<string>("savedEntityId");
            var chapterNumber = json.Value<int>("chapterNumber");
            var currentState = json.Value<string>("currentState");

            return new ChapterSaveStateMetadata
            {
                SavedEntityID = savedEntityId,
                ChapterNumber = chapterNumber,
                CurrentState = currentState
            };
        }
    }
}
