namespace ZALVITIX.Core.Components {
    using ZALVITIX.Core.Assets;
    using ZALVITIX.Core.Client;
    using System.Collections.Generic;

    /// <summary>
    /// Staging component creats specific assets and shows and hides them.
    /// </summary>
    public interface IStagingComponent : IModuleComponent {
        /// <summary>
        /// Asset IDs this component needs, to be registered with the staging before instantiation.
        /// </summary>
        IEnumerable<string> RequiredAssetIDs { get; }

        /// <summary>
        /// Maps an instance ID used by this component to the asset ID behind it.
        /// </summary>
        string GetAssetIdForInstance(string assetInstanceID);
    }
}
