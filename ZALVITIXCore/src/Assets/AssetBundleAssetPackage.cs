using UnityEngine;
using RSG;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Implementation of IAssetPackage for Unity's AssetBundle
    /// </summary>
    public class AssetBundleAssetPackage : IAssetPackage<AssetBundle>
    {
        /// <summary>
        /// Loaded state is derived from holding a bundle, so a bundle is considered loaded as soon
        /// as HandleLoadedAssetBundle stores it.
        /// </summary>
        public bool IsLoaded => _assetBundle != null;
        public string ID { get; private set; }

        public AssetBundle RawAssetPackage => _assetBundle;

        public IAssetPackageContentLoaderRegistry ContentLoaderRegistry { get; private set; }

        private AssetBundle _assetBundle;
        private readonly IAssetPackageLoader<AssetBundle> _loader;

        public AssetBundleAssetPackage(string assetPackageID, IAssetPackageLoader<AssetBundle> loader)
        {
            ID = assetPackageID;
            _loader = loader;
            ContentLoaderRegistry = new AssetPackageContentLoaderRegistry();
        }

        /// <summary>
        /// Loads the package. If it's already loaded, nothing happens.
        /// </summary>
        public IPromise LoadAsync()
        {
            if (IsLoaded)
            {
                return Promise.Resolved();
            }

            // IsLoaded stays false until the loader resolves, so two calls made before then both
            // start a load.
            return _loader.LoadAssetPackageAsync().Then(assetBundle => HandleLoadedAssetBundle(assetBundle));
        }

        /// <summary>
        /// Unload the package and all its data from memory.
        /// </summary>
        public void Unload()
        {
            // _assetBundle is not cleared, so IsLoaded still reports true after unloading.
            if (_assetBundle != null)
            {
                // Unload(true) also destroys objects already loaded from the bundle, so sprites
                // handed out from it become invalid.
                _assetBundle.Unload(true);
            }
        }

        /// <summary>
        /// Two IAssetPackages are considered equal if they have the same ID
        /// </summary>
        public override bool Equals(object obj)
        {
            var objAsPackage = obj as IAssetPackage;
            if (objAsPackage == null)
            {
                return false;
            }

            // Equality by ID only matches GetHashCode when both packages have the same ID string;
            // a null ID throws in GetHashCode.
            return objAsPackage.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        private void HandleLoadedAssetBundle(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;
        }
    }
}
