/*
 * Loads one named asset of type T from an AssetBundle package that is already loaded, without
 * blocking the caller. If the package is missing or not loaded, the returned promise is rejected
 * at once. Otherwise a coroutine started through UnityRuntime requests the asset asynchronously
 * and resolves the promise when the request finishes.
 */
using System.Collections;
using RSG;
using UnityEngine;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Loads objects from a Unity asset package (AssetBundle)
    /// </summary>
    public class AssetBundleContentLoader<T> : IAssetPackageContentLoader<T> where T : Object
    {
        public IAssetPackage AssetPackage => _assetPackage;
        private readonly IAssetPackage<AssetBundle> _assetPackage;
        private readonly string _contentID;

        public AssetBundleContentLoader(IAssetPackage<AssetBundle> assetPackage, string contentID)
        {
            _assetPackage = assetPackage;
            _contentID = contentID;
        }

        public IPromise<T> LoadContentFromAssetPackageAsync()
        {
            if (_assetPackage == null || !_assetPackage.IsLoaded)
            {
                // The null-conditional keeps the message buildable when the package itself is
                // null.
                return Promise<T>.Rejected(new System.Exception(string.Format(
                    "Unable to load asset content {0}: asset package {1} is not loaded.", _contentID, _assetPackage?.ID)));
            }

            var promise = new Promise<T>();
            // The promise goes back to the caller before loading finishes, and the coroutine
            // settles it later.
            UnityRuntime.StartCoroutine(LoadContentCoroutineAsync(_assetPackage.RawAssetPackage, _contentID, promise));

            return promise;
        }

        private IEnumerator LoadContentCoroutineAsync(AssetBundle assetBundle,
                                                      string assetName,
                                                      Promise<T> promise)
        {
            // A missing bundle (a null package), a missing or wrongly typed asset resolves the
            // promise with null rather than rejecting it.
            var assetRequest = assetBundle != null ? assetBundle.LoadAssetAsync<T>(assetName) : null;
            yield return assetRequest;
            var asset = assetRequest != null ? assetRequest.asset as T : null;

            promise.Resolve(asset);
        }
    }
}
