namespace ZALVITIX.Core.Data {
    using RSG;

    /// <summary>
    /// Add episodes with all their assets to cache.
    /// </summary>
    public interface IEpisodeCacheWriter {

        /// <summary>
        /// Two overloads for the same job: one takes a zip path, the other the zip bytes in memory.
        /// Both resolve with the cached episode's metadata.
        /// </summary>
        IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(string episodeZipPath);

        IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(byte[] episodeZipBuffer);

        void ClearCache();
    }
}
