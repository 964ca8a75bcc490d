/*
 * Holds saved progress for one chapter: its number, a state string, an episode ID and the episode
 * save state whose markers are carried into later chapters.
 */
using ZALVITIX.Core.SaveState;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class ChapterSaveState : ISaveStateItem
    {
        public ChapterSaveState()
        {
        }

        public string SavedEntityID { get; set; }
        public int ChapterNumber { get; set; }
        public string CurrentState { get; set; }
        public string EpisodeID { get; set; }
        public EpisodeSaveState EpisodeSaveState { get; set; }
    }
}
