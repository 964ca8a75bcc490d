/*
 * Rebuilds a BookSaveStateMetadata from JSON of the shape written by
 * BookSaveStateMetadataJsonSerializer. The scalar fields are read directly, and each value under
 * "chapters" is passed to the injected chapter metadata deserializer. Purchased options and
 * completion counts are not read.
 */
using System.Collections.Generic;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class BookSaveStateMetadataJsonDeserializer : IJsonDeserializer<BookSaveStateMetadata>
    {
        /// <summary>
        /// This converts each value under "chapters". A null result from it drops that chapter.
        /// </summary>
        private readonly IJsonDeserializer<ChapterSaveStateMetadata> _chapterSaveStateMetadataDeserializer;

        public BookSaveStateMetadataJsonDeserializer(
            IJsonDeserializer<ChapterSaveStateMetadata> chapterSaveStateMetadataDeserializer)
        {
            _chapterSaveStateMetadataDeserializer = chapterSaveStateMetadataDeserializer;
        }

        public BookSaveStateMetadata FromJson(JToken json)
        {
            var savedEntityId = json.Value<string>("savedEntityId");
            var timestamp = Timestamp.FromEpochMs(json.Value<long>("timestamp"));
            var currentChapterNumber = json.Value<int>("currentChapterNumber");
            var isPinned = json.Value<bool>("isPinned");
            var chaptersData = json.Value<JObject>("chapters");
            var chapterSaveStates = new Dictionary<string, ChapterSaveStateMetadata>();
            // Entries are re-keyed by each chapter's SavedEntityID, not by the JSON property name.
            // The rebuilt keys therefore match the written keys only when the two agreed. A
            // repeated SavedEntityID makes Dictionary.Add throw ArgumentException.
            foreach (var chapterData in chaptersData)
            {
                var chapterSaveState = _chapterSaveStateMetadataDeserializer.FromJson(chapterData.Value);
                if (chapterSaveState != null)
                {
                    chapterSaveStates.Add(chapterSaveState.SavedEntityID, chapterSaveState);
                }
            }

            return new BookSaveStateMetadata
            {
                SavedEntityID = savedEntityId,
                Timestamp = timestamp,
                CurrentChapterNumber = currentChapterNumber,
                IsPinned = isPinned,
                ChapterSaveStates = chapterSaveStates
            };
        }
    }
}
