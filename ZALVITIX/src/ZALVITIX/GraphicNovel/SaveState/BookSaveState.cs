/*
 * Holds one book's saved progress: the current chapter number, the pin flag, chapter states,
 * per-chapter completion counts and purchased premium option IDs. CreateEmpty gives the starting
 * object for a book with nothing saved.
 */
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class BookSaveState : ISaveStateItem
    {
        public BookSaveState()
        {
        }

        /// <summary>
        /// Uses epoch zero as the timestamp, so any server copy with a later timestamp counts as
        /// newer. The collections start empty, not null.
        /// </summary>
        public static BookSaveState CreateEmpty(string bookID)
        {
            var bookSaveState = new BookSaveState();
            bookSaveState.SavedEntityID = bookID;
            bookSaveState.Timestamp = Timestamp.FromEpochMs(0);
            bookSaveState.IsPinned = false;
            bookSaveState.CurrentChapterNumber = 0;
            bookSaveState.ChapterSaveStates = new Dictionary<string, ChapterSaveState>();
            bookSaveState.ChapterCompletionCounts = new Dictionary<string, int>();
            bookSaveState.PurchasedPremiumOptions = new HashSet<string>();

            return bookSaveState;
        }

        // The book ID
        public string SavedEntityID { get; set; }

        public Timestamp Timestamp { get; set; }
        public int CurrentChapterNumber { get; set; }
        public bool IsPinned { get; set; }
        public Dictionary<string, ChapterSaveState> ChapterSaveStates { get; set; }
        public Dictionary<string, int> ChapterCompletionCounts { get; set; }
        public HashSet<string> PurchasedPremiumOptions { get; set; }

        /// <summary>
        /// Searches the values by chapter number because the dictionary is keyed by chapter ID. It
        /// returns the first match, or null when nothing matches or the dictionary is null.
        /// </summary>
        public ChapterSaveState GetChapterSaveState(int chapterNumber)
        {
            return ChapterSaveStates?.Values.FirstOrDefault(c => c.ChapterNumber == chapterNumber);
        }
    }
}
