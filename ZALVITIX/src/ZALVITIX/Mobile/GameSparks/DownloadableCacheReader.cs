/*
 * Answers cache queries by download code against a shared registry of downloadable metadata that
 * the cache writer fills. An image takes one lookup, because its registry entry holds the file
 * paths. An episode takes two: the registry entry yields an episode ID, which the episode cache
 * reader then looks up. Each Get method checks its matching Has method first, and on failure logs
 * an error and returns null, so callers should test with Has beforehand.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Mobile.GameSparks
{
	public class DownloadableCacheReader : IDownloadableCacheReader
	{
		private readonly IBaseContainer<IDownloadableMetadata> _downloadableRegistry;
		private readonly IEpisodeCacheReader _episodeCacheReader;
		
		public DownloadableCacheReader(
			IBaseContainer<IDownloadableMetadata> downloadableRegistry,
			IEpisodeCacheReader episodeCacheReader)
		{
			_downloadableRegistry = downloadableRegistry;
			_episodeCacheReader = episodeCacheReader;
		}

		public ImageDownloadableMetadata GetCachedImage(string downloadCode)
		{
			if (!HasCachedImageDownloadable(downloadCode))
			{
				Debug.LogError($"{GetType()} does not have a cached image for download code: {downloadCode}");
				return null;
			}

			return _downloadableRegistry.Get(downloadCode) as ImageDownloadableMetadata;
		}

		/// <summary>
		/// True only for a non-empty code whose registry entry is an image; an episode entry under
		/// the same code gives false.
		/// </summary>
		public bool HasCachedImageDownloadable(string downloadCode)
		{
			return !string.IsNullOrEmpty(downloadCode) && 
				_downloadableRegistry.Contains(downloadCode) &&
				_downloadableRegistry.Get(downloadCode) is ImageDownloadableMetadata;
		}

		public EpisodeMetadata GetCachedEpisode(string downloadCode)
		{
			if (!HasCachedEpisodeDownloadable(downloadCode))
			{
				Debug.LogError($"{GetType()} does not have a cached episode for download code: {downloadCode}");
				return null;
			}

			EpisodeDownloadableMetadata episodeDownloadableMetadata = 
				_downloadableRegistry.Get(downloadCode) as EpisodeDownloadableMetadata;
			
			return _episodeCacheReader.GetCachedEpisode(episodeDownloadableMetadata.EpisodeID);
		}

		/// <summary>
		/// Both the registry mapping and the episode in the episode cache must exist; a registry
		/// entry whose episode is no longer cached counts as not cached.
		/// </summary>
		public bool HasCachedEpisodeDownloadable(string downloadCode)
		{
			if (!string.IsNullOrEmpty(downloadCode) &&
				_downloadableRegistry.Contains(downloadCode))
			{
				EpisodeDownloadableMetadata episodeDownloadableMetadata = 
					_downloadableRegistry.Get(downloadCode) as EpisodeDownloadableMetadata;
				
				return episodeDownloadableMetadata != null && 
					_episodeCacheReader.HasCachedEpisode(episodeDownloadableMetadata.EpisodeID);
			}

			return false;
		}

		/// <summary>
		/// Returns the registry object itself, not a snapshot.
		/// </summary>
		public IEnumerable<IDownloadableMetadata> GetAllDownloadables()
		{
			return _downloadableRegistry;
		}
	}
}
