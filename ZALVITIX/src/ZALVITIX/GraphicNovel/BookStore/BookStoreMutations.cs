/*
 * Holds five MutationObject values for chapter and book start or restart costs and the
 * first-finish bonus. Callers set them.
 */
using Newtonsoft.Json.Linq;
using ZALVITIX.Mobile.AdminBackend;
using UnityEngine.Assertions;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public class BookStoreMutations
    {
        public BookStoreMutations() { }
        public MutationObject StartChapterCost { get; set; }
        public MutationObject RestartChapterCost { get; set; }
        public MutationObject StartBookCost { get; set; }
        public MutationObject RestartBookCost { get; set; }
        public MutationObject FinishChapterFirstTimeBonus { get; set; }
    }
}
