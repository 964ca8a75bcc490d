/*
 * Holds the chapter summary copied from ChapterSaveState, without the episode data.
 */
using ZALVITIX.Core.SaveState;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class ChapterSaveStateMetadata : ISaveStateItem
    {
        public string SavedEntityID { get; set; }
        public int ChapterNumber { get; set; }
        public string CurrentState { get; set; }
    }
}
