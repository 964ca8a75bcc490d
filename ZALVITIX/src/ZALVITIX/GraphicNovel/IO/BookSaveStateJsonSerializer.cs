/*
 * Writes a BookSaveState into a JSON object. It writes the scalar fields, the purchased premium
 * option IDs as an array and the per-chapter completion counts as an object. Every chapter save
 * state is nested under "chapters". Chapter states are not shaped here: each value goes to the
 * supplied IJsonWriter, and its result is what gets stored.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class BookSaveStateJsonSerializer : BaseJsonSerializer<BookSaveState>
    {
        protected override string GetJsonType()
        {
            // This is the type name for the format that includes chapters. The non-chapter
            // serializer uses a different name for the same BookSaveState type.
            return "book-save-state";
        }

        protected override void WriteJson(BookSaveState instance, JObject json, IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
            // The timestamp is stored as epoch milliseconds, which pairs with
            // Timestamp.FromEpochMs on the read side.
            json.Add("timestamp", instance.Timestamp.ToEpochMs());
            json.Add("currentChapterNumber", instance.CurrentChapterNumber);
            json.Add("isPinned", instance.IsPinned);
            var purchasedOptions = new JArray();
            foreach (var optionId in instance.PurchasedPremiumOptions)
            {
                purchasedOptions.Add(optionId);
            }
            json.Add("purchasedPremiumOptions", purchasedOptions);
            var chapterCompletionCounts = new JObject();
            // A null dictionary still yields an empty "chapterCompletionCounts" object, so the key
            // is present in the output either way.
            if (instance.ChapterCompletionCounts != null)
            {
                foreach (var item in instance.ChapterCompletionCounts)
                {
                    chapterCompletionCounts.Add(item.Key, item.Value);
                }
            }
            json.Add("chapterCompletionCounts", chapterCompletionCounts);

            var chapters = new JObject();
            if (instance.ChapterSaveStates != null && instance.ChapterSaveStates.Count > 0)
            {
                foreach (var chapterSaveState in instance.ChapterSaveStates)
                {
                    var jsonChapterSaveState = jsonWriter.ToJson(chapterSaveState.Value);
                    // Chapters for which the writer returns null are left out, so "chapters" can
                    // hold fewer entries than ChapterSaveStates. A null or empty dictionary gives
                    // an empty object.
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
