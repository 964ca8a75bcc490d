namespace ZALVITIX.Core.Assets {

    /// <summary>
    /// Asset package content is usually used to describe a related containing all assets 
    /// for one asset package in an asset package bundle.
    /// 
    /// Since particular implementations of IAssetPackageContent are not restricted in the type
    /// of content made available through the implementation of the interface the
    /// actual content of an asset must be provided as a child MonoBehaviour. 
    /// This MonoBehaviour is passed through this interface and accessed through its
    /// API (all members are public according to Unity specification). 
    /// 
    /// Is initialized by an IAssetPackageContentLoader
    /// </summary>
    public interface IAssetPackageContent {

        /// <summary>
        /// Forward casting of the custom MonoBehaviour provided by the assetbundle to the code of this package
        /// </summary>
        /// <value>The raw asset content.</value>
        UnityEngine.Object RawAssetContent { get; set; }

        /// <summary>
        /// Tells whether LoadPackageAsync still has to run before RawAssetContent is usable.
        /// </summary>
        bool IsPackageLoaded { get; }

        /// <summary>
        /// Completion is reported by the promise, not by a return value.
        /// </summary>
        RSG.IPromise LoadPackageAsync();
    }
}
