/*
 * Summarizes one book's save state. The controller keeps one of these per book in a shared
 * player-prefs entry so it can check state without parsing each full book JSON.
 * GetChapterSaveState returns the first chapter with the given number, or null.
 */
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class BookSaveStateMetadata : ISaveStateItem
    {
        public string SavedEntityID { get; set; }
        public Timestamp Timestamp { get; set; }
        public int CurrentChapterNumber { get; set; }
        public bool IsPinned { get; set; }
        public Dictionary<string, ChapterSaveStateMetadata> ChapterSaveStates { get; set; }

        public ChapterSaveStateMetadata GetChapterSaveState(int chapterNumber)
        {
            return ChapterSaveStates?.Values.FirstOrDefault(c => c.ChapterNumber == chapterNumber);
        }
    }
}
