namespace ZALVITIX.Core.Assets {
	using RSG;
	using UnityEngine;

    /// <summary>
    /// Base interface for Asset Package Content loaders
    /// These so far are not generic due to the required
    /// registration-interfaces using them (this allows
    /// managing these object in asset packages and asset
    /// package packs without a class constraint with a generic
    /// </summary>
    public interface IAssetPackageContentLoader {
        /// <summary>
        /// Package whose content this loader reads. The non-generic base lets loaders of different
        /// T be stored together.
        /// </summary>
        IAssetPackage AssetPackage {
            get;
        }
    }

	/// <summary>
	/// Loads content of an AssetPackage of UnityEngine.Asset type T
	/// </summary>
    public interface IAssetPackageContentLoader<T> : IAssetPackageContentLoader where T : Object {
        /// <summary>
        /// Resolves with the content as Unity object type T.
        /// </summary>
        IPromise<T> LoadContentFromAssetPackageAsync();
    }
}
