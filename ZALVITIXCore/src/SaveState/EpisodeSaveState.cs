using ZALVITIX.Core.SaveState;
using System.Collections.Generic;
using System.Linq;

namespace ZALVITIX.Core.SaveState
{
    /// <summary>
    /// Serializable state of an episode: the current node, the save states of its components,
    /// the episode markers and the save states of the active assets.
    /// </summary>
    public class EpisodeSaveState : ISaveStateItem
    {
        /// <summary>
        /// The ID of the saved entity.
        /// </summary>
        public string SavedEntityID
        {
            get;
            set;
        }

        /// <summary>
        /// The ID of the node the user is currently located.
        /// </summary>
        public string CurrentNodeID
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized current node-based components
        /// </summary>
        public IEnumerable<ISaveStateItem> CurrentComponentSaveStates
        {
            // These are plain enumerables, so a lazy sequence assigned here is re-run each time it
            // is enumerated, including while it is serialized.
            get;
            set;
        }

        /// <summary>
        /// Serialized episode markers
        /// </summary>
        public IEnumerable<IMarker> Markers
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized saveItems from assetsections
        /// </summary>
        public IEnumerable<ISaveStateItem> ActiveAssetSaveStates
        {
            get;
            set;
        }

    }
}
