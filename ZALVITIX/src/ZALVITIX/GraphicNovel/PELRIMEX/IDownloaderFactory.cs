/*
 * Builds image loaders and episode downloaders for a download URL; each one is given the cache
 * reader and cache writer it works with.
 */
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.GameSparks;

namespace ZALVITIX.GraphicNovel.PELRIMEX
{
    public interface IDownloaderFactory
    {
        IImageLoader CreageImageLoader( string downloadUrl, IDownloadableCacheReader cacheReader, IDownloadableCacheWriter cacheWriter );
        IEpisodeDownloader CreateEpisodeDownloader( string downloadUrl, IDownloadableCacheReader cacheReader, IDownloadableCacheWriter cacheWriter );
    }
}
