/*
 * Supplies an asset package's metadata, either straight from a local cache or by downloading the
 * package file into the cache. DownloadAssetPackageAsync asks the cache reader for an entry whose
 * timestamp is at least the one in the given metadata. If one exists, it resolves at once with the
 * cached metadata. Otherwise it resolves the URL, downloads into a new cache item's path, confirms
 * the write and resolves with that cache item's metadata, passing download progress on to the
 * returned promise.
 */
using System;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Utils;
using UnityEngine;
using UnityEngine.Networking;
using RSG;
using ZALVITIX.Core.IO;

namespace ZALVITIX.Core.Assets
{
    public class CachedAssetPackageDownloader : IAssetPackageDownloader {
        readonly AssetPackageMetadata _metadata;
        readonly IUrlResolver _urlResolver;
        readonly IAssetPackageCacheReader _cacheReader;
        readonly IAssetPackageCacheWriter _cacheWriter;

        bool _isDownloading;
        
        public CachedAssetPackageDownloader(AssetPackageMetadata metadata, IUrlResolver urlResolver,
            IAssetPackageCacheReader cacheReader, IAssetPackageCacheWriter cacheWriter) {
            _metadata = metadata;
            _urlResolver = urlResolver;
            _cacheReader = cacheReader;
            _cacheWriter = cacheWriter;
        }
        
        public IPromise<AssetPackageMetadata> DownloadAssetPackageAsync() {
            if (!HasValidCachedAssetPackage(_metadata.ID, _metadata.Timestamp)) {
                Debug.Log("Downloading asset package " + _metadata.ID);
                return DownloadAndCacheAssetPackageAsync(_metadata, _urlResolver);
            }
            
            Debug.Log("Using cached asset package " + _metadata.ID);
            // The promise is already resolved, so a cache hit never reports progress.
            return Promise<AssetPackageMetadata>.Resolved(_cacheReader.GetCachedAssetPackage(_metadata.ID));
        }
        
        bool HasValidCachedAssetPackage(string assetPackageID, Timestamp timestamp) {
            bool isValid = false;
            
            if (_cacheReader.HasCachedAssetPackage(assetPackageID)) {
                AssetPackageMetadata cachedAssetPackage = _cacheReader.GetCachedAssetPackage(assetPackageID);
                // A cached timestamp equal to the requested one counts as valid, so only a
                // strictly newer requested timestamp leads to a download.
                isValid = cachedAssetPackage.Timestamp >= timestamp;
            }

            return isValid;
        }
        
        IPromise<AssetPackageMetadata> DownloadAndCacheAssetPackageAsync(AssetPackageMetadata metadata, IUrlResolver urlResolver) {
            if (metadata == null || string.IsNullOrEmpty(metadata.ID)) {
                return Promise<AssetPackageMetadata>.Rejected(new Exception("Null or invalid asset package in " + GetType()));
            }

            // The cache item is created before the download so that its CachePath can be the
            // destination, and ConfirmWriteToCache runs only after the file download succeeds.
            AssetPackageCacheItem cacheItem = _cacheWriter.CreateCacheItemForAssetPackage(metadata);
            Promise<AssetPackageMetadata> promise = new Promise<AssetPackageMetadata>();

            // A failure in any step (URL resolution, download or cache confirmation) reaches the
            // rejection handler in Done and rejects the returned promise.
            urlResolver.ResolveUrlAsync().
                Then(url => FileDownloader.DownloadFileAsync(url, cacheItem.CachePath)).
                Progress(progress => promise.ReportProgress(progress)).
                Then(() => cacheItem.ConfirmWriteToCache()).Done(() => promise.Resolve(cacheItem.Metadata), 
                ex => promise.Reject(ex));

            return promise;
        }
    }
}
