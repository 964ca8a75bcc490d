using RSG;
using System;
using System.Collections.Generic;

namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Description of the implementation of an asset instance for display in the player.
    /// This is one of three major top level classes for manifestation of assets in the player.
    /// </summary>
    public interface IAssetRepresentation {
        /// <summary>
        /// Get the id of the  asset which is represented
        /// </summary>
        /// <value>The asset identifier.</value>
        string AssetID { get; }

        /// <summary>
        /// Gets the name of the asset.
        /// (this should be an identifier as provided by the asset instance that 
        /// this representation represents)
        /// </summary>
        /// <value>The name of the asset.</value>
        string Name { get; }

        /// <summary>
        /// All asset representations must provide at least a "placeholder"
        /// e.g. images may provide their file path (note that the names of these
        /// properties are not defined as global constant - each asset chooses its
        /// own!)
        /// Properties marked as required may ALSO be used as valid inputs for
        /// representations of a DIFFERENT type
        /// This may be used to define automatically bound inputs e.g. "text" for a
        /// text asset. An input "text" will be bound to the specified asset property
        /// of the representation
        /// </summary>
        IBaseContainer<IAssetProperty> AssetProperties { get; }

       
        /// <summary>
        /// Gets a value indicating whether this <see cref="T:ZALVITIX.Core.Assets.IAssetRepresentation"/> is initialized.
        /// </summary>
        /// <value><c>true</c> if is initialized; otherwise, <c>false</c>.</value>
        bool IsInitialized { get; }

        /// <summary>
        /// Initialize this instance with a GameObject
        /// </summary>
        IPromise InitializeAsync();

        /// <summary>
        /// This asset representation is managed and configured by an cooresponding asset instance.
        /// Asset instances have the responsiblity to manage representations as needed.
        /// </summary>
        /// <returns>The asset instance.</returns>
        IPromise<IAssetInstance> GetAssetInstanceAsync();

        /// <summary>
        /// _Updates_ AssetProperties of this asset representation.
        /// 
        /// any previously contained asset properties will be reatined.
        /// To replace properties use the IAssetProperty-Collection(IBaseContainer)
        /// provided in the AssetProperties - Property of asset representations
        /// (note that changing properties might have a significant impact on the playback performance and is hence
        /// neither recommended nor encouraged)
        /// </summary>
        void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties);

        /// <summary>
        /// Type of asset instance that manages this representation. It pairs with
        /// GetAssetInstanceAsync.
        /// </summary>
        Type GetAssetInstanceType();
    }
}
