/*
 * Serves episodes that already sit in a local cache. Listing keeps only cached entries whose
 * format version is compatible. Loading checks the ID against the cache, points the shared episode
 * file reader at the cached archive URL, registers that archive's asset packages and then its
 * asset representations, and finally reads the episode. The reader holds state, so InitWithUrl has
 * to run before the asset reads and before ReadEpisode. Each result is wrapped in a promise that
 * is already settled, so no work is deferred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Episodes
{
    public class CacheEpisodeSource : IEpisodeSource
    {
        private readonly IEpisodeCacheReader _cacheReader;
        /// <summary>
        /// This is a shared reader that holds state. Each LoadEpisodeAsync call retargets it with
        /// InitWithUrl, and the JsonDeserializer property forwards to it.
        /// </summary>
        private readonly EpisodeFileReader _episodeReader;
        private readonly Assets.AssetManager _assetManager;
        private readonly Assets.AssetPackageRepository _assetPackageRepository;

        /// <summary>
        /// Forwards straight to the episode reader, so a value set here changes how every later
        /// ReadEpisode call deserializes.
        /// </summary>
        public IEpisodeJsonDeserializer JsonDeserializer
        {
            get { return _episodeReader.EpisodeJsonDeserializer; }
            set { _episodeReader.EpisodeJsonDeserializer = value; }
        }

        public CacheEpisodeSource(IEpisodeCacheReader cacheReader, EpisodeFileReader episodeReader,
            Assets.AssetManager assetManager, Assets.AssetPackageRepository assetPackageRepository)
        {
            _cacheReader = cacheReader;
            _episodeReader = episodeReader;
            _assetManager = assetManager;
            _assetPackageRepository = assetPackageRepository;
        }

        /// <summary>
        /// Returns an already resolved promise around a lazy Where filter. GetAllEpisodes runs now,
        /// but the compatibility check runs only when the caller enumerates the result.
        /// </summary>
        public IPromise<IEnumerable<EpisodeMetadata>> ListAllAvailableEpisodesAsync()
        {
            return Promise<IEnumerable<EpisodeMetadata>>.Resolved(_cacheReader.GetAllEpisodes()
                .Where(e => EpisodeVersions.IsVersionCompatible(e.FormatVersion)));
        }

        /// <summary>
        /// An empty ID throws synchronously. Every later guard failure (missing reader, uncached
        /// ID, incompatible format, empty URL) comes back as a rejected promise instead. Once the
        /// guards pass, the reading is synchronous, and exceptions from it are thrown to the caller
        /// rather than turned into rejections.
        /// </summary>
        public IPromise<IEpisode> LoadEpisodeAsync(string episodeID)
        {
            //Guards
            if (string.IsNullOrEmpty(episodeID))
                throw new Exception(string.Format("Null episode ID in {0}.{1}()", GetType(), "LoadEpisodeAsync"));

            if(_episodeReader == null)
                return Promise<IEpisode>.Rejected(new Exception(String.Format("Null {0} in {1}()", typeof(EpisodeFileReader), "LoadEpisodeAsync")));

            // A null cache reader short-circuits before HasCachedEpisode is called, so a missing
            // cache is reported the same way as an uncached ID.
            if (_cacheReader == null || _cacheReader.HasCachedEpisode(episodeID) == false)
                return Promise<IEpisode>.Rejected(new Exception(String.Format("No cached episode for ID {0}", episodeID)));

            var episodeMetaData = _cacheReader.GetCachedEpisode(episodeID);
            if (EpisodeVersions.IsVersionCompatible(episodeMetaData.FormatVersion) == false)
                return
                    Promise<IEpisode>.Rejected(
                        new Exception(String.Format("Invalid format version {0} for cached episode {1}",
                            episodeMetaData.FormatVersion,
                            episodeID)));

            var episodeZipUrl = episodeMetaData.URL;
            if (string.IsNullOrEmpty(episodeZipUrl))
                return
                    Promise<IEpisode>.Rejected(
                        new Exception(string.Format("Null or empty episode URL for episode {0} in {1}.{2}()", episodeID,
                            GetType(), "LoadEpisodeAsync")));

            // Must come before the registration calls and ReadEpisode, because all of them read
            // from the archive this call selects.
            _episodeReader.InitWithUrl(episodeZipUrl);

            RegisterAssetPackages(_episodeReader, _assetPackageRepository);
            RegisterAssetData(_episodeReader, _assetManager);

            return Promise<IEpisode>.Resolved(_episodeReader.ReadEpisode());
        }

        /// <summary>
        /// Skips any package whose ID is already in the repository. Loading the same episode twice,
        /// or two episodes that share a package, therefore keeps the instance that was registered
        /// first.
        /// </summary>
        void RegisterAssetPackages(EpisodeFileReader reader, Assets.AssetPackageRepository assetPackageRepository)
        {
            IEnumerable<Assets.IAssetPackage> packages = reader.ReadAssetPackages();

            foreach (var package in packages)
            {
                if (!assetPackageRepository.HasAssetPackage(package.ID))
                    assetPackageRepository.RegisterAssetPackage(package);
            }
        }

        void RegisterAssetData(EpisodeFileReader reader, Assets.AssetManager assetManager)
        {
            IEnumerable<Assets.IAssetRepresentation> assets = reader.ReadAssets();
			RegisterAssets(assets, assetManager);
        }
			
		/// <summary>
		/// Unlike packages, representations go through no duplicate check here: each one read is
		/// handed to the asset manager.
		/// </summary>
		private void RegisterAssets(IEnumerable<Assets.IAssetRepresentation> assets, Assets.AssetManager assetManager)
		{
			foreach(Assets.IAssetRepresentation asset in assets)
			{
				assetManager.RegisterAssetRepresentation(asset);
			}
		}

    }
}
