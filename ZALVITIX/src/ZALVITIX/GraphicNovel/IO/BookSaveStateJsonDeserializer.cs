/*
 * Rebuilds a book's save state from a JSON object. It reads the scalar fields first, then the
 * purchased premium option ids. Next come the per-chapter save states, each built by the injected
 * chapter deserializer, and then the per-chapter completion counts. All of these are assigned onto
 * a new BookSaveState.
 */
using System.Collections.Generic;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class BookSaveStateJsonDeserializer : IJsonDeserializer<BookSaveState>
    {
        private readonly IJsonDeserializer<ChapterSaveState> _chapterSaveStateDeserializer;

        public BookSaveStateJsonDeserializer(IJsonDeserializer<ChapterSaveState> chapterSaveStateDeserializer)
        {
            _chapterSaveStateDeserializer = chapterSaveStateDeserializer;
        }

        public BookSaveState FromJson(JToken json)
        {
            var savedEntityID = json.Value<string>("savedEntityId");
            // The timestamp is read as a long count of epoch milliseconds and converted through
            // Timestamp.FromEpochMs.
            var timeStamp = Timestamp.FromEpochMs(json.Value<long>("timestamp"));
            var currentChapterNumber = json.Value<int>("currentChapterNumber");
            var isPinned = json.Value<bool>("isPinned");

            // Read purchased premium options.
            var purchasedTokens = json.Value<JArray>("purchasedPremiumOptions");
            // A set, so a purchase id listed twice is stored once. If the array is absent, the set
            // stays empty rather than null.
            var purchasedOptions = new HashSet<string>();
            if (purchasedTokens != null)
            {
                foreach (var purchaseToken in purchasedTokens)
                {
                    purchasedOptions.Add(purchaseToken.Value<string>());
                }
            }

            // Unlike the purchases and the completion counts, "chapters" is iterated without a
            // null check, so it must be present.
            var chapterObjects = json.Value<JObject>("chapters");
            var chaptersSaveStates = new Dictionary<string, ChapterSaveState>();
            foreach (var chapterObject in chapterObjects)
            {
                var chapterSaveState = _chapterSaveStateDeserializer.FromJson(chapterObject.Value);
                // Chapters the chapter deserializer returns null for are dropped. The rest are
                // keyed by their own SavedEntityID, not by the JSON property name, so two chapters
                // with the same id make Dictionary.Add throw.
                if (chapterSaveState != null)
                {
                    chaptersSaveStates.Add(chapterSaveState.SavedEntityID, chapterSaveState);
                }
            }

            var chapterCompletionCountsObject = json.Value<JObject>("chapterCompletionCounts");
            var chapterCompletionCounts = new Dictionary<string, int>();
            // A missing counts object leaves an empty dictionary. Each value is read as an int
            // under its JSON property name.
            if (chapterCompletionCountsObject != null)
            {
                foreach (var kvp in chapterCompletionCountsObject)
                {
                    chapterCompletionCounts.Add(kvp.Key, kvp.Value.Value<int>());
                }
            }

            var saveState = new BookSaveState();
            saveState.SavedEntityID = savedEntityID;
            saveState.Timestamp = timeStamp;
            saveState.CurrentChapterNumber = currentChapterNumber;
            saveState.IsPinned = isPinned;

            saveState.PurchasedPremiumOptions = purchasedOptions;
            saveState.ChapterSaveStates = chaptersSaveStates;
            saveState.ChapterCompletionCounts = chapterCompletionCounts;

            return saveState;
        }
    }
}
