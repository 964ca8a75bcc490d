/*
 * Produces a cached episode's ID for one download code, downloading and caching the episode only
 * when no usable copy exists. A cached episode with an incompatible format version is treated as
 * missing and fetched again. The network path resolves the code to a URL and downloads the zip to
 * a temporary file. It then hands that file and the code to the cache writer, which caches the
 * episode and registers the mapping.
 */
using System;
using System.IO;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Networking;
using RSG;
using UnityEngine;

namespace ZALVITIX.Mobile.GameSparks
{
	public class GameSparksEpisodeDownloader : IEpisodeDownloader
	{
		private const string _tempZipDownloadPathPrefix = "TempGameSparksEpisodeZip_";

		private readonly string _downloadCode;
		private readonly IRemoteApiRequestSender _requestSender;
		private readonly IDownloadableCacheReader _cacheReader;
		private readonly IDownloadableCacheWriter _cacheWriter;

		public GameSparksEpisodeDownloader(
			string downloadCode,
			IRemoteApiRequestSender requestSender,
			IDownloadableCacheReader cacheReader, 
			IDownloadableCacheWriter cacheWriter)
		{
			_downloadCode = downloadCode;
			_requestSender = requestSender;
			_cacheReader = cacheReader;
			_cacheWriter = cacheWriter;
		}
		
		public bool IsDownloaded => _cacheReader.HasCachedEpisodeDownloadable(_downloadCode);
		
		/// <summary>
		/// Valid only when IsDownloaded is true; otherwise the reader returns null and reading ID
		/// throws.
		/// </summary>
		public string DownloadedEpisodeID => _cacheReader.GetCachedEpisode(_downloadCode).ID;

		public IPromise<string> DownloadEpisodeAsync()
		{
			if (string.IsNullOrEmpty(_downloadCode))
			{
				// An empty code resolves to an empty ID instead of rejecting.
				return Promise<string>.Resolved(string.Empty);
			}
			
			if (_cacheReader.HasCachedEpisodeDownloadable(_downloadCode))
			{
				var episode = _cacheReader.GetCachedEpisode(_downloadCode);

				if (EpisodeVersions.IsVersionCompatible(episode.FormatVersion))
				{
					Debug.Log($"{GetType()} returning cached episode ID {episode.ID} for download {_downloadCode}");
					return Promise<string>.Resolved(episode.ID);
				}

				Debug.LogWarningFormat("Invalid format version {0} for cached episode {1}: attempting to re-download", 
					episode.FormatVersion, episode.ID);
			}

			// Checked only after the cache, so offline use still works when a compatible copy
			// exists.
			if (!InternetStatus.IsAvailable)
			{
				return Promise<string>.Rejected(new Exception("There is no internet connection and no cached episode for download code " + _downloadCode));
			}
			
			string downloadPath = GenerateTempZipDownloadPath();	
			var urlResolver = new GameSparksUrlResolver(_requestSender, _downloadCode);
			
			return urlResolver.ResolveUrlAsync()
				.Then(url => FileDownloader.DownloadFileAsync(url, downloadPath))
				.Then(() => _cacheWriter.CacheEpisodeAndAssetsAsync(downloadPath, _downloadCode))
				.Then(metadata => metadata.ID);
		}

		private string GenerateTempZipDownloadPath()
		{
			// The prefix and the code are appended after Combine to form one file name. For
			// example, code "ep1" gives persistentDataPath/TempGameSparksEpisodeZip_ep1_ followed
			// by the UTC file time, so repeated downloads get distinct names.
			return Path.Combine(Application.persistentDataPath, _tempZipDownloadPathPrefix) + _downloadCode + "_" + DateTime.UtcNow.ToFileTime();
		}
	}
}
