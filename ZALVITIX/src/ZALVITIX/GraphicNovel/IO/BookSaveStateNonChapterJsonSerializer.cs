/*
 * Writes the same top-level fields as BookSaveStateJsonSerializer, including purchased premium
 * options and completion counts, but leaves out the "chapters" object entirely. The output
 * therefore carries no chapter save states.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class BookSaveStateNonChapterJsonSerializer : BaseJsonSerializer<BookSaveState>
    {
        protected override string GetJsonType()
        {
            // This name differs from "book-save-state", which keeps the two BookSaveState formats
            // distinct.
            return "book-save-state-non-chapter";
        }

        protected override void WriteJson(BookSaveState instance, JObject json, IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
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
            // A null dictionary still produces an empty object, so the "chapterCompletionCounts"
            // key is written in every case.
            if (instance.ChapterCompletionCounts != null)
            {
                foreach (var item in instance.ChapterCompletionCounts)
                {
                    chapterCompletionCounts.Add(item.Key, item.Value);
                }
            }
            json.Add("chapterCompletionCounts", chapterCompletionCounts);
        }
    }
}
