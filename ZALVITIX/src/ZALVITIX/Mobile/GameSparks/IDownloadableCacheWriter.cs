/*
 * Writes to the download cache: it stores image bytes, builds an image cache item, caches an
 * episode and its assets from a zip file path or from zip bytes, and clears the cache.
 */
using ZALVITIX.Core.Data;
using RSG;

namespace ZALVITIX.Mobile.GameSparks
{
	public interface IDownloadableCacheWriter
	{
		void CacheImage( byte[] imageBytes, string downloadCode );
		ImageDownloadableCacheItem CreateCacheItemForImage( string downloadCode );

		IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync( string episodeZipPath, string downloadCode );
		IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync( byte[] episodeZipBytes, string downloadCode );

		void ClearCache();
	}
}
