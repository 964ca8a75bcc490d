/*
 * Save record holding an entity's ID and its current message ID as plain settable properties.
 */
using ZALVITIX.Core.SaveState;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class GraphicNovelComponentSaveState : ISaveStateItem
    {
        public GraphicNovelComponentSaveState()
        {
        }

        public string SavedEntityID { get; set; }
        public string CurrentMessageID { get; set; }
    }
}
