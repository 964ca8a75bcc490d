/*
 * Save record for a location, holding its ID and its current zone ID as plain settable properties.
 */
using ZALVITIX.Core.SaveState;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class GraphicNovelLocationSaveState : ISaveStateItem
    {
        public GraphicNovelLocationSaveState()
        {
        }

        // The location ID
        public string SavedEntityID { get; set; }

        public string CurrentZoneID { get; set; }
    }
}
