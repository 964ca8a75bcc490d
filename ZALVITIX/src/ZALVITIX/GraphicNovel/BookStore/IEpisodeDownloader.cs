using ZALVITIX.Mobile.GameSparks;
using RSG;

namespace ZALVITIX.GraphicNovel.BookStore
{
    /// <summary>
    /// Interface for downloading episodes
    /// </summary>
    public interface IEpisodeDownloader
    {
        /// <summary>
        /// Get whether the episode has already been downloaded
        /// </summary>
        bool IsDownloaded { get; }

        /// <summary>
        /// Get the downloaded episode ID. returns null if not downloaded
        /// </summary>
        string DownloadedEpisodeID { get; }

        /// <summary>
		/// Downloads the episode
		/// </summary>
		/// <returns>A Promise, providing ID of the episode that was downloaded.
		/// </returns>
        IPromise<string> DownloadEpisodeAsync();
    }
}
