using System;
using RSG;

namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Interface indicating whether an asset instance or other (e.g. module) may be refreshed and the handling of this behaviour
    /// </summary>
    public interface ILiveRefreshable {
        /// <summary>
        /// send this event to mark non-optimized assets (e.g. otherwise saved as IAudioInstances) as refreshable
        /// </summary>
        event Action<IAssetInstance> BecameDirty;
        /// <summary>
        /// Indicate that the asset needs to be refreshed and reacquired through the staging objects
        /// </summary>
        void SetDirty();
    }
}
