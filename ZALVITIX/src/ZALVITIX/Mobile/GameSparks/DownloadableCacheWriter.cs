/*
 * Writes downloadables into the local cache and records each one in the shared registry that the
 * cache reader queries. Episodes go to the episode cache writer, and the
 * download-code-to-episode-ID mapping is registered only after that promise resolves, so a
 * rejected write leaves no entry. Images are files named by download code under
 * root/downloadables/images, written either straight from bytes or through a cache item whose
 * registry entry waits until the caller confirms the file is written. The constructor creates the
 * directories, so building this object touches the file system.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using PELRIMEX.Adapter;
using System;
using System.IO;
using RSG;

namespace ZALVITIX.Mobile.GameSparks
{
	public class DownloadableCacheWriter : IDownloadableCacheWriter
	{
		/// <summary>
		/// The three path parts combine as
		/// AbsoluteRootPath/DownloadablesDirectoryName/ImageDirectoryName; for example "/data",
		/// "dl" and "img" give the image directory "/data/dl/img".
		/// </summary>
		[Serializable]
		public class Settings
		{
			public string AbsoluteRootPath;
			public string DownloadablesDirectoryName;
			public string ImageDirectoryName;
		}

		private readonly IBaseContainer<IDownloadableMetadata> _downloadableRegistry;
		private readonly string _absoluteRootPath;
		private readonly string _downloadablesDirectoryName;
		private readonly string _imageDirectoryName;
		private readonly IEpisodeCacheWriter _episodeCacheWriter;

		public DownloadableCacheWriter(
			Settings settings,
			IBaseContainer<IDownloadableMetadata> downloadableRegistry,
			IEpisodeCacheWriter episodeCacheWriter)
		{
			// Null settings throw at once; the other dependencies are stored unchecked.
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}

			_absoluteRootPath = settings.AbsoluteRootPath;
			_downloadablesDirectoryName = settings.DownloadablesDirectoryName;
			_imageDirectoryName = settings.ImageDirectoryName;
			_downloadableRegistry = downloadableRegistry;
			_episodeCacheWriter = episodeCacheWriter;
			
			// Runs last so that the path fields it reads are already set.
			CheckDirectories();
		}

		public IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(string episodeZipPath, string downloadCode)
		{
			// The mapping is added inside Then, after the episode is fully cached, and the caller
			// gets the same metadata back.
			return _episodeCacheWriter.CacheEpisodeAndAssetsAsync(episodeZipPath)
				.Then(metadata =>
				{
					AddEpisodeToRegistry(downloadCode, metadata.ID);
					return metadata;
				});
		}

		public IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(byte[] episodeZipBytes, string downloadCode)
		{
			return _episodeCacheWriter.CacheEpisodeAndAssetsAsync(episodeZipBytes)
				.Then(metadata =>
				{
					AddEpisodeToRegistry(downloadCode, metadata.ID);
					return metadata;
				});
		}

		public IPromise<EpisodeMetadata> CachePELRIMEXEpisodeFileAsync(string episodeZipPath, string downloadCode)
		{
			// The PELRIMEX variants work only when the episode writer is an PELRIMEXEpisodeCacheWriter;
			// otherwise they reject rather than throw.
			var cache = _episodeCacheWriter as PELRIMEXEpisodeCacheWriter;
			if (cache != null)
			{
				return cache.CacheEpisodeFileAsync(episodeZipPath)
					.Then(metadata =>
					{
						AddEpisodeToRegistry(downloadCode, metadata.ID);
						return metadata;
					});
			}

			return Promise<EpisodeMetadata>.Rejected(new Exception("_episodeCacheWriter is not PELRIMEXEpisodeCacheWriter."));
		}

		/// <summary>
		/// Unlike CachePELRIMEXEpisodeFileAsync, the asset-only variants add no registry entry.
		/// </summary>
		public IPromise<EpisodeMetadata> CachePELRIMEXEpisodePrepareAssetAsync(PELRIMEXEpisode episode)
		{
			var cache = _episodeCacheWriter as PELRIMEXEpisodeCacheWriter;
			if (cache != null)
			{
				return cache.CacheEpisodePrepareAssetsAsync(episode);
			}

			return Promise<EpisodeMetadata>.Rejected(new Exception("_episodeCacheWriter is not PELRIMEXEpisodeCacheWriter."));
		}

		public IPromise<EpisodeMetadata> CachePELRIMEXEpisodeAllAssetAsync(PELRIMEXEpisode episode)
		{
			var cache = _episodeCacheWriter as PELRIMEXEpisodeCacheWriter;
			if (cache != null)
			{
				return cache.CacheEpisodeAllAssetsAsync(episode);
			}

			return Promise<EpisodeMetadata>.Rejected(new Exception("_episodeCacheWriter is not PELRIMEXEpisodeCacheWriter."));
		}

		public IPromise<EpisodeMetadata> CachePELRIMEXEpisodeOtherAssetAsync(PELRIMEXEpisode episode)
		{
			var cache = _episodeCacheWriter as PELRIMEXEpisodeCacheWriter;
			if (cache != null)
			{
				return cache.CacheEpisodeOtherAssetsAsync(episode);
			}

			return Promise<EpisodeMetadata>.Rejected(new Exception("_episodeCacheWriter is not PELRIMEXEpisodeCacheWriter."));
		}

		/// <summary>
		/// Unlike the caching methods, a non-matching writer is only logged here, as a void method
		/// has no promise to reject.
		/// </summary>
		public void StopAllDownloadTasks()
		{
			var cache = _episodeCacheWriter as PELRIMEXEpisodeCacheWriter;
			if (cache != null)
			{
				cache.StopAllDownloadTasks();
				return;
			}

			UnityEngine.Debug.Log("_episodeCacheWriter is not PELRIMEXEpisodeCacheWriter.");
		}

		/// <summary>
		/// The file is written before the registry entry is added, so if WriteAllBytes throws,
		/// nothing is registered.
		/// </summary>
		public void CacheImage(byte[] imageBytes, string downloadCode)
		{
			File.WriteAllBytes(GetCachedImageAbsolutePath(downloadCode), imageBytes);
			AddImageToRegistry(CreateImageMetadata(downloadCode));
		}

		/// <summary>
		/// Paths are fixed now, but the image becomes visible to the reader only when
		/// ConfirmWriteToCache raises WriteConfirmed. A caller can therefore download straight to
		/// CachePath without the registry pointing at a partial file.
		/// </summary>
		public ImageDownloadableCacheItem CreateCacheItemForImage(string downloadCode)
		{
			ImageDownloadableMetadata metadata = CreateImageMetadata(downloadCode);
			ImageDownloadableCacheItem cacheItem = new ImageDownloadableCacheItem(metadata);
			
			cacheItem.WriteConfirmed += () => AddImageToRegistry(metadata);
			
			return cacheItem;
		}
		
		/// <summary>
		/// For download code "abc" with the example settings, ID is "abc", RelativePath
		/// "dl/img/abc" and AbsolutePath "/data/dl/img/abc".
		/// </summary>
		private ImageDownloadableMetadata CreateImageMetadata(string downloadCode)
		{
			ImageDownloadableMetadata imageMetadata = new ImageDownloadableMetadata();
			imageMetadata.ID = downloadCode;
			imageMetadata.RelativePath = GetCachedImageRelativePath(downloadCode);
			imageMetadata.AbsolutePath = GetCachedImageAbsolutePath(downloadCode);
			
			return imageMetadata;
		}

		/// <summary>
		/// Deletes files only for image entries; episode entries are dropped from the registry, but
		/// this method deletes no episode data.
		/// </summary>
		public void ClearCache()
		{
			foreach (IDownloadableMetadata downloadableMetadata in _downloadableRegistry)
			{
				if (downloadableMetadata is ImageDownloadableMetadata)
				{
					File.Delete(GetCachedImageAbsolutePath(downloadableMetadata.ID));
				}
			}
			
			_downloadableRegistry.Clear();
		}

		/// <summary>
		/// Stores only the pair of download code and episode ID; the episode's own data is handled
		/// by the episode cache writer.
		/// </summary>
		private void AddEpisodeToRegistry(string downloadCode, string episodeID)
		{
			_downloadableRegistry.Add(new EpisodeDownloadableMetadata
			{
				ID = downloadCode,
				EpisodeID = episodeID
			});
		}

		private void AddImageToRegistry(ImageDownloadableMetadata metadata)
		{
			_downloadableRegistry.Add(metadata);
		}

		private string GetCachedImageAbsolutePath(string downloadCode)
		{
			return Path.Combine(GetImageDirectoryAbsolutePath(), downloadCode);
		}

		/// <summary>
		/// The relative path omits the root, which matches what the JSON serializer stores and what
		/// the deserializer later re-roots.
		/// </summary>
		private string GetCachedImageRelativePath(string downloadCode)
		{
			return Path.Combine(GetImageDirectoryRelativePath(), downloadCode);
		}

		private string GetImageDirectoryAbsolutePath()
		{
			return Path.Combine(GetDownloadablesDirectoryAbsolutePath(), _imageDirectoryName);
		}

		private string GetImageDirectoryRelativePath()
		{
			return Path.Combine(_downloadablesDirectoryName, _imageDirectoryName);
		}

		private string GetDownloadablesDirectoryAbsolutePath()
		{
			return Path.Combine(_absoluteRootPath, _downloadablesDirectoryName);
		}

		/// <summary>
		/// Creates the parent first, then the image directory inside it.
		/// </summary>
		private void CheckDirectories()
		{
			CreateDirectoryIfNecessary(GetDownloadablesDirectoryAbsolutePath());
			CreateDirectoryIfNecessary(GetImageDirectoryAbsolutePath());
		}
	
		private void CreateDirectoryIfNecessary(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
	}
}
