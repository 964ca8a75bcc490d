using ZALVITIX.Core.Data;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets {
	/// <summary>
	/// An asset package is an "envelope" which can contain multiple assets. Asset IDs can be used
	/// globally to look for assets by their ID.
	/// </summary>
    public interface IAssetPackage : IIDIdentified<string> {

        /// <summary>
        /// Indicator whether this package has been loaded before and is immediately available or needs to be loaded first
        /// </summary>
        /// <value><c>true</c> if is loaded; otherwise, <c>false</c>.</value>
        bool IsLoaded { get; }


        /// <summary>
        /// Loaders for this package's content, looked up by content ID.
        /// </summary>
        IAssetPackageContentLoaderRegistry ContentLoaderRegistry { get; }

        /// <summary>
        /// Loads the package. IsLoaded tells whether this is still needed; Unload is its
        /// counterpart.
        /// </summary>
        IPromise LoadAsync();

        void Unload();
    }
}
