/*
 * Turns a downloaded package file into a Unity AssetBundle and shares one load among all callers
 * who ask while it is running. Each request gets its own promise, which waits in a queue until
 * three steps finish: the download, the coroutine that reads the file, and the null check. The
 * whole queue is then resolved with the same bundle or rejected with the same error. A request
 * made after a load has settled starts a new download.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class AssetBundleLoader : IAssetPackageLoader<AssetBundle>
    {
        private readonly Queue<IPendingPromise<AssetBundle>> _pendingPromises;
        private readonly IAssetPackageDownloader _downloader;

        /// <summary>
        /// Set from the start of a download until its chain settles. While it is set,
        /// LoadAssetPackageAsync only queues, so two calls in quick succession cause one download.
        /// </summary>
        private bool _isLoading;

        private string _resolvedUrl;

        public AssetBundleLoader(IAssetPackageDownloader downloader)
        {
            _downloader = downloader;
            _pendingPromises = new Queue<IPendingPromise<AssetBundle>>();
        }

        public IPromise<AssetBundle> LoadAssetPackageAsync()
        {
            Promise<AssetBundle> deferredPromise = new Promise<AssetBundle>();
            // Enqueue before starting so the promise is already queued if the load chain settles
            // right away.
            _pendingPromises.Enqueue(deferredPromise);
            if (!_isLoading)
            {
                StartLoadingAssetBundle();
            }
            return deferredPromise;
        }

        private void StartLoadingAssetBundle()
        {
            // A failed download or load rejects every queued request and clears the loading flag.
            _isLoading = true;
            _downloader.DownloadAssetPackageAsync()
                .Then(metadata => LoadLocalAssetBundleAsync(metadata.AbsolutePath))
                .Then(assetBundle => HandleLoadedAssetBundle(assetBundle))
                .Catch(ex =>
                {
                    _isLoading = false;
                    RejectPendingPromises(ex);
                })
                .Done(() => _isLoading = false);
        }

        private IPromise<AssetBundle> LoadLocalAssetBundleAsync(string path)
        {
            Promise<AssetBundle> loadDeferredPromise = new Promise<AssetBundle>();
            UnityRuntime.StartCoroutine(LoadLocalAssetBundleAsync(path, loadDeferredPromise));
            return loadDeferredPromise;
        }

        private System.Collections.IEnumerator LoadLocalAssetBundleAsync(string path, IPendingPromise<AssetBundle> promise)
        {
            var loadRequest = AssetBundle.LoadFromFileAsync(path);
            yield return loadRequest;
            // A file that fails to load gives a null assetBundle, which is still resolved here.
            // HandleLoadedAssetBundle turns it into a rejection of every queued request.
            promise.Resolve(loadRequest.assetBundle);
        }

        private void HandleLoadedAssetBundle(AssetBundle assetBundle)
        {
            if (assetBundle != null)
            {
                ResolvePendingPromises(assetBundle);
            }
            else
            {
                RejectPendingPromises(new Exception("Null asset bundle in " + GetType()));
            }
        }

        private void ResolvePendingPromises(AssetBundle assetBundle)
        {
            while (_pendingPromises.Count > 0)
            {
                _pendingPromises.Dequeue().Resolve(assetBundle);
            }
        }

        private void RejectPendingPromises(Exception ex)
        {
            while (_pendingPromises.Count > 0)
            {
                _pendingPromises.Dequeue().Reject(ex);
            }
        }
    }
}
