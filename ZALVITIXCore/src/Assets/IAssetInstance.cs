using System.Collections.Generic;
using RSG;

namespace ZALVITIX.Core.Assets {

    /// <summary>
    /// 'Public' interface of IAssetInstance which is peeked into by Capabilities to find their services
    /// API is being used by Capabilities through Injection
    /// </summary>
    public interface IAssetInstance {
        /// <summary>
        /// ID of asset being represented by this instance
        /// </summary>
        /// <value>The identifier.</value>
        string AssetID { get; }
        /// <summary>
        /// Name of asset being represented by this instance
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Indicates whether this is this instance is currently active
        /// </summary>
        /// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
        bool IsActive { get; }
        /// <summary>
        /// Current properties of this instance. UpdateAssetProperties merges into them.
        /// </summary>
        IEnumerable<IAssetProperty> AssetProperties { get; }

        /// <summary>
        /// Each instance carries its own tracker. Consult IsInUse before disposing of it.
        /// </summary>
        IAssetUsageTracker UsageTracker { get; }

        /// <summary>
        /// Asset ID, name and properties arrive here rather than through a constructor. The promise
        /// reports when initialization is complete.
        /// </summary>
        IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties);

        /// <summary>
        /// Updates the properties of this asset instance.
        /// Any previous properties except for required properties in the argument 'properties' will be retained
        /// </summary>
        void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties);
    }
}
