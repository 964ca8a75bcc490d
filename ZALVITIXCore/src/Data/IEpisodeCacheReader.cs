namespace ZALVITIX.Core.Data {
    using System.Collections.Generic;

    /// <summary>
    /// Read episode packages from cache.
    /// </summary>
    public interface IEpisodeCacheReader {

        /// <summary>
        /// Gets the cached episode with the specified ID.
        /// </summary>
        /// <returns>The cached episode.</returns>
        /// <param name="episodeID">Episode I.</param>
        EpisodeMetadata GetCachedEpisode(string episodeID);

        /// <summary>
        /// Gets all cached episodes.
        /// </summary>
        /// <returns>The all episodes.</returns>
        IEnumerable<EpisodeMetadata> GetAllEpisodes();

        /// <summary>
        /// Checks if is contained in cache.
        /// </summary>
        /// <returns><c>true</c>, if episode contained in cache, <c>false</c> otherwise.</returns>
        /// <param name="episodeID">Episode I.</param>
        bool HasCachedEpisode(string episodeID);
    }
}
