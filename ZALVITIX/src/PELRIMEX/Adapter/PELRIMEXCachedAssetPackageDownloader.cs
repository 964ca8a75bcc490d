/*
 * Downloads one asset package, or reuses a cached copy. The cached copy is used when its timestamp
 * is at least as new as the requested one. Otherwise a cache item is created, the URL is resolved,
 * and the file is handed to the shared download manager singleton. The returned promise resolves
 * with the cache item's metadata, not with the metadata the downloader was built with.
 * _isDownloading is set when a transfer starts and cleared on success or failure.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace PELRIMEX.Adapter
{
    public class PELRIMEXCachedAssetPackageDownloader : IAssetPackageDownloader
    {
        private readonly AssetPackageMetadata _metadata;
        private readonly IUrlResolver _urlResolver;
        private readonly IAssetPackageCacheReader _cacheReader;
        private readonly IAssetPackageCacheWriter _cacheWriter;

        private bool _isDownloading;
        
        public PELRIMEXCachedAssetPackageDownloader(AssetPackageMetadata metadata, 
            IUrlResolver urlResolver, IAssetPackageCacheReader cacheReader, IAssetPackageCacheWriter cacheWriter)
        {
            _metadata = metadata;
            _urlResolver = urlResolver;
            _cacheReader = cacheReader;
            _cacheWriter = cacheWriter;
        }

        public RSG.IPromise<AssetPackageMetadata> DownloadAssetPackageAsync()
        {
            // Example: requested timestamp 10 and cached timestamp 10 counts as valid, so nothing
            // is downloaded.
            if (!HasValidCachedAssetPackage(_metadata.ID, _metadata.Timestamp))
            {
                Debug.Log("Downloading asset package " + _metadata.ID);
                return DownloadAndCacheAssetPackageAsync(_metadata, _urlResolver);
            }
            
            Debug.Log("Using cached asset package " + _metadata.ID);
            // Resolves with the metadata stored in the cache, which can carry a newer timestamp
            // than _metadata.
            return RSG.Promise<AssetPackageMetadata>.Resolved(_cacheReader.GetCachedAssetPackage(_metadata.ID));
        }

        private bool HasValidCachedAssetPackage(string assetPackageID, Timestamp timestamp)
        {
            bool result = false;
            if (_cacheReader.HasCachedAssetPackage(assetPackageID))
            {
                var cachedPackage = _cacheReader.GetCachedAssetPackage(assetPackageID);
                // A cached package older than the requested timestamp counts as stale and is
                // downloaded again.
                result = cachedPackage.Timestamp >= timestamp;
            }
            return result;
        }
        
        private RSG.IPromise<AssetPackageMetadata> DownloadAndCacheAssetPackageAsync(AssetPackageMetadata metadata, IUrlResolver urlResolver)
        {
            if (metadata == null || String.IsNullOrEmpty(metadata.ID))
            {
                return RSG.Promise<AssetPackageMetadata>.Rejected(new Exception($"Null or invalid asset package in {GetType()}"));
            }

            // The cache item is created before the download starts, and its Metadata is what
            // callers receive.
            AssetPackageCacheItem cacheItem = _cacheWriter.CreateCacheItemForAssetPackage(metadata);
            var realMetadata = cacheItem.Metadata;
            // A separate promise lets the completion callbacks clear _isDownloading before callers
            // are notified.
            var promise = new RSG.Promise<AssetPackageMetadata>();

            urlResolver
                .ResolveUrlAsync()
                .Then(url =>
                {
                    return StartDownloadFileAsync(url, realMetadata);
                })
                .Done(() =>
                {
                    _isDownloading = false;
                    promise.Resolve(realMetadata);
                },
                    (ex) =>
                {
                    _isDownloading = false;
                    promise.Reject(ex);
                });

            return promise;
        }

        private RSG.IPromise StartDownloadFileAsync(string url, AssetPackageMetadata metadata)
        {
            _isDownloading = true;
            return Singleton<PELRIMEXAssetPackageDownloadManager>.Instance.DownloadFileAsync(url, metadata);
        }
    }
}
