namespace ZALVITIX.Core.Assets {
	/// <summary>
	/// An asset package is an "envelope" which can contain multiple assets. Asset IDs can be used
	/// globally to look for assets by their ID.
	/// 
	/// This interface is a dependency inversion interface providing access to the unity AssetBundle must be resolved by a low level IAssetPackageManager.
	/// </summary>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
    public interface IAssetPackage<T> : IAssetPackage {

        /// <summary>
        /// Forwards cast to UnityEngine.Object (UnityEngine.Asset is somewhat stale/deprecated)
        /// </summary>
        /// <value>The raw asset package.</value>
        T RawAssetPackage { get; }
    }
}
