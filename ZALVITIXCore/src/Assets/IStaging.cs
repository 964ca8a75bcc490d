namespace ZALVITIX.Core.Assets {

    using ZALVITIX.Core.Data;
    using ZALVITIX.Core.SaveState;
    using RSG;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Combines instance lookup, initialization and loading-progress reporting. StagingManager
    /// forwards all of it to a swappable inner staging.
    /// </summary>
    public interface IStaging: IAssetInstanceSource, IInitializable, ZALVITIX.Core.Data.IProgressItemLoader {

        event Action<IAssetInstance> ShowAssetRequested;
        event Action<IAssetInstance> RefreshAssetRequested;

        /// <summary>
        /// Records the asset IDs to be created; InstantiateRegisteredAssetsAsync creates what has
        /// been registered.
        /// </summary>
        void RegisterRequiredAssets(IEnumerable<string> assetIDs);

        /// <summary>
        /// Refreshes the asset inputs of the given instance instance.
        /// 
        /// This method will resolve input connections of the given asset instance based on the episode staging.
        /// The returned instance is the same instance as the given parameter
        /// </summary>
        /// <param name="assetInstance">Asset instance.</param>
        IPromise<IAssetInstance> RefreshAssetInputsAsync(IAssetInstance assetInstance);

        IPromise InstantiateRegisteredAssetsAsync();

        IEnumerable<IAssetInstance> GetActiveInstances();

        void Reset();

        void Destroy();

        /// <summary>
        /// Together with RestoreActiveAssetsFromSaveStates, this saves and restores the set of
        /// active assets.
        /// </summary>
        IEnumerable<ISaveStateItem> GetActiveAssetSaveStates();

        void RestoreActiveAssetsFromSaveStates(IEnumerable<ISaveStateItem> assetSaveStates);
    }
}
