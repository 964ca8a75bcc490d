/*
 * Resolves an episode download URL to a cached episode ID, and fetches and caches the episode
 * archive only when no compatible copy is cached. It also forwards asset caching for an episode to
 * the cache writer. The constructor derives a download code from the URL once, and that code keys
 * every cache lookup and names the temporary zip. DownloadEpisodeAsync checks the cache, then
 * connectivity, then downloads to a fresh temp path and hands the file to the writer, resolving
 * with the returned metadata's ID. The asset and stop methods act only when the writer is a
 * DownloadableCacheWriter.
 */
using System;
using System.IO;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.GameSparks;
using ZALVITIX.Mobile.Networking;
using RSG;
using UnityEngine;

namespace PELRIMEX.Adapter
{
    public class PELRIMEXEpisodeDownloader : IEpisodeDownloader
    {
        private const string _tempZipDownloadPathPrefix = "TempPELRIMEXEpisodeZip_";

        private readonly string _downloadUrl;
        private readonly string _downloadCode;
        private readonly IDownloadableCacheReader _cacheReader;
        private readonly IDownloadableCacheWriter _cacheWriter;

        public PELRIMEXEpisodeDownloader(string downloadUrl, IDownloadableCacheReader cacheReader, IDownloadableCacheWriter cacheWriter)
        {
            this._downloadUrl = downloadUrl;
            // The code is fixed here from the URL. An empty or null URL yields an empty code,
            // which makes DownloadEpisodeAsync resolve at once with an empty ID.
            this._downloadCode = GetDownloadCode(downloadUrl);
            this._cacheReader = cacheReader;
            this._cacheWriter = cacheWriter;
        }

        public bool IsDownloaded => _cacheReader.HasCachedEpisodeDownloadable(this._downloadCode);

        /// <summary>
        /// Reads the cached metadata with no check of its own; IsDownloaded is the matching test.
        /// </summary>
        public string DownloadedEpisodeID => _cacheReader.GetCachedEpisode(this._downloadCode).ID;

        public IPromise<string> DownloadEpisodeAsync()
        {
            if (string.IsNullOrEmpty(this._downloadCode))
            {
                return Promise<string>.Resolved(string.Empty);
            }

            if (_cacheReader.HasCachedEpisodeDownloadable(this._downloadCode))
            {
                EpisodeMetadata metadata = _cacheReader.GetCachedEpisode(this._downloadCode);
                // A cached entry in an incompatible format is not returned. Control falls through
                // to the connectivity check and a fresh download that recaches under the same
                // code.
                if (EpisodeVersions.IsVersionCompatible(metadata.FormatVersion))
                {
                    UnityEngine.Debug.Log(string.Format("{0} returning cached episode ID {1} for download {2}", this.GetType(), metadata.ID, this._downloadCode));
                    return Promise<string>.Resolved(metadata.ID);
                }

                UnityEngine.Debug.LogWarningFormat("Invalid format version {0} for cached episode {1}: attempting to re-download", metadata.FormatVersion, metadata.ID);
            }

            // Reached only when nothing usable is cached, so being offline here means there is no
            // episode to return.
            if (!InternetStatus.IsAvailable)
            {
                return Promise<string>
                    .Rejected(new Exception("There is no internet connection and no cached episode for download code " + this._downloadCode));
            }

            // Each call builds its own path, so each download writes to a separate file.
            string downloadPath = GenerateTempZipDownloadPath();
            // The concrete writer gets its PELRIMEX-specific caching call, and any other
            // IDownloadableCacheWriter goes through CacheEpisodeAndAssetsAsync. Both branches
            // download first and resolve with the ID of the metadata the writer returns.
            if(_cacheWriter is DownloadableCacheWriter)
            {
                return FileDownloader
                    .DownloadFileAsync(this._downloadUrl, downloadPath)
                    .Then(() => (_cacheWriter as DownloadableCacheWriter).CachePELRIMEXEpisodeFileAsync(downloadPath, this._downloadCode))
                    .Then((EpisodeMetadata metadata) => metadata.ID);
            }
            else
            {
                return FileDownloader
                .DownloadFileAsync(this._downloadUrl, downloadPath)
                .Then(() => _cacheWriter.CacheEpisodeAndAssetsAsync(downloadPath, this._downloadCode))
                .Then((EpisodeMetadata metadata) => metadata.ID);
            }
        }

        public IPromise DownloadPrepareAssetsAsync(PELRIMEXEpisode episode)
        {
            if (episode == null)
            {
                return Promise.Rejected(new Exception("DownloadPrepareAssetsAsync -> pelrimex episode is null."));
            }

            if (_cacheWriter is DownloadableCacheWriter)
            {
                // Starting from a resolved promise runs the writer call inside the chain, so an
                // exception it throws becomes a rejection of the returned promise. The last step
                // drops the metadata to give a plain IPromise.
                return Promise.Resolved()
                    .Then(() => (_cacheWriter as DownloadableCacheWriter).CachePELRIMEXEpisodePrepareAssetAsync(episode))
                    .Then((EpisodeMetadata metadata) => Promise.Resolved());
            }
            // Reached for any writer other than a DownloadableCacheWriter, null included.
            return Promise.Rejected(new Exception("DownloadPrepareAssetsAsync -> cacheWriter is null"));
        }

        public IPromise DownloadAllAssetsAsync(PELRIMEXEpisode episode)
        {
            if (episode == null)
            {
                return Promise.Rejected(new Exception("DownloadAllAssetsAsync -> pelrimex episode is null."));
            }

            if (_cacheWriter is DownloadableCacheWriter)
            {
                // Same chain shape as DownloadPrepareAssetsAsync, here caching all of the
                // episode's assets.
                return Promise.Resolved()
                    .Then(() => (_cacheWriter as DownloadableCacheWriter).CachePELRIMEXEpisodeAllAssetAsync(episode))
                    .Then((EpisodeMetadata metadata) => Promise.Resolved());
            }
            return Promise.Rejected(new Exception("DownloadAllAssetsAsync -> cacheWriter is null"));
        }

        public IPromise DownloadOtherAssetsAsync(PELRIMEXEpisode episode)
        {
            if (episode == null)
            {
                return Promise.Rejected(new Exception("DownloadOtherAssetsAsync -> pelrimex episode is null."));
            }

            if (_cacheWriter is DownloadableCacheWriter)
            {
                // Same chain shape again, for the episode's other assets.
                return Promise.Resolved()
                    .Then(() => (_cacheWriter as DownloadableCacheWriter).CachePELRIMEXEpisodeOtherAssetAsync(episode))
                    .Then((EpisodeMetadata metadata) => Promise.Resolved());
            }
            return Promise.Rejected(new Exception("DownloadAllAssetsAsync -> cacheWriter is null"));
        }

        public void StopAllDownloadTasks()
        {
            // Only the concrete writer can stop tasks; with any other writer this only logs.
            if (_cacheWriter is DownloadableCacheWriter)
            {
                (_cacheWriter as DownloadableCacheWriter).StopAllDownloadTasks();
            }
            else
            {
                UnityEngine.Debug.Log("StopDownloadAllAssets -> cacheWriter is null");
            }
        }

        private string GenerateTempZipDownloadPath()
        {
            // Example: a code of "ep12" gives persistentDataPath/TempPELRIMEXEpisodeZip_ep12_
            // followed by the file time digits.
            return Path.Combine(Application.persistentDataPath, _tempZipDownloadPathPrefix) 
                + _downloadCode +"_"
                + DateTime.UtcNow.ToFileTime();
        }

        private string GetDownloadCode(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                UnityEngine.Debug.Log("PELRIMEXEpisodeDownloader url is empty.");
                return string.Empty;
            }

            // Example: ".../books/ep12.zip" puts start after the last slash and end at the last
            // dot, giving "ep12". With no slash, LastIndexOf returns -1 and start becomes 0.
            int start = url.LastIndexOf("/") + 1;
            int end = url.LastIndexOf(".");
            if (end < start)
            {
                end = url.Length;
            }
            string code = url.Substring(start, end - start);
            return code;
        }
    }
}
