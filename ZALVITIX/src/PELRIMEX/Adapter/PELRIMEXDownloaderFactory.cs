using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.GameSparks;

namespace PELRIMEX.Adapter
{
    /// <summary>
    /// Stateless factory. Each call builds a new PELRIMEX loader bound to the given URL and cache reader
    /// and writer.
    /// </summary>
    public class PELRIMEXDownloaderFactory : ZALVITIX.GraphicNovel.PELRIMEX.IDownloaderFactory
    {
        public PELRIMEXDownloaderFactory()
        {
        }

        /// <summary>
        /// The member name is part of the implemented interface, so it must stay as spelled.
        /// </summary>
        public IImageLoader CreageImageLoader(string downloadUrl, IDownloadableCacheReader cacheReader, IDownloadableCacheWriter cacheWriter)
        {
            return new PELRIMEXImageLoader(downloadUrl, cacheReader, cacheWriter);
        }

        public IEpisodeDownloader CreateEpisodeDownloader(string downloadUrl, IDownloadableCacheReader cacheReader, IDownloadableCacheWriter cacheWriter)
        {
            return new PELRIMEXEpisodeDownloader(downloadUrl, cacheReader, cacheWriter);
        }
    }
}
