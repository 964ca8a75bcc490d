namespace ZALVITIX.Core.Assets {
    using UnityEngine;
    using RSG;
    using ZALVITIX.Core.Data;

    /// <summary>
    /// Asset package loader loads asset packages asynchroneously, can be paused and resumed.
    /// </summary>
    public interface IAssetPackageDownloader {
        /// <summary>
        /// Resolves with the metadata of the downloaded package rather than the package itself.
        /// </summary>
        IPromise<AssetPackageMetadata> DownloadAssetPackageAsync();
    }
}
