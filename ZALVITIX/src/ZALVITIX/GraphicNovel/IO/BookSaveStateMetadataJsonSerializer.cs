/*
 * Writes the metadata view of a book: the ID, the epoch-ms timestamp, the current chapter number,
 * the pinned flag and a "chapters" object filled through the supplied IJsonWriter. It writes no
 * purchased options and no completion counts. BookSaveStateMetadataJsonDeserializer reads exactly
 * these keys back.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class BookSaveStateMetadataJsonSerializer : BaseJsonSerializer<BookSaveStateMetadata>
    {
        protected override string GetJsonType()
        {
            return "book-save-state-metadata";
        }

        protected override void WriteJson(BookSaveStateMetadata instance, JObject json, IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
            json.Add("timestamp", instance.Timestamp.ToEpochMs());
            json.Add("currentChapterNumber", instance.CurrentChapterNumber);
            json.Add("isPinned", instance.IsPinned);

            var chapters = new JObject();
            if (instance.ChapterSaveStates != null && instance.ChapterSaveStates.Count > 0)
            {
                foreach (var chapterSaveState in instance.ChapterSaveStates)
                {
                    // Each chapter value is converted by the writer, and a null result drops that
                    // chapter. A null or empty dictionary still writes an empty "chapters" object.
                    var jsonChapterSaveState = jsonWriter.ToJson(chapterSaveState.Value);
                    if (jsonChapterSaveState != null)
                    {
                        chapters.Add(chapterSaveState.Key, jsonChapterSaveState);
                    }
                }
            }
            json.Add("chapters", chapters);
        }
    }
}
