/*
 * Serves episodes from a local cache. Listing returns cached episode metadata whose format version
 * is compatible. Loading one episode points the shared episode reader at the cached URL, registers
 * the file's asset packages and then its asset representations, and reads the episode node. All
 * work runs before the method returns, so the promises are already resolved or rejected. The
 * reader holds per-episode state, so InitWithUrl must run before the other reads on every load.
 * When both the reader and the episode have the PELRIMEX types, the episode also receives a map
 * from asset IDs to package IDs.
 */
using System;
using System.Linq;
using System.Diagnostics;
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using RSG;
using ZALVITIX.Core.Assets;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PELRIMEX.Adapter
{
    public class PELRIMEXCacheEpisodeSource : IEpisodeSource
    {
        private readonly IEpisodeCacheReader _cacheReader;
        private readonly EpisodeFileReader _episodeReader;
        private readonly AssetManager _assetManager;
        private readonly AssetPackageRepository _assetPackageRepository;
            
        public PELRIMEXCacheEpisodeSource(IEpisodeCacheReader cacheReader, 
            EpisodeFileReader episodeReader, AssetManager assetManager, AssetPackageRepository assetPackageRepository)
        {
            _cacheReader = cacheReader;
            _episodeReader = episodeReader;
            _assetManager = assetManager;
            _assetPackageRepository = assetPackageRepository;
        }

        /// <summary>
        /// Forwards to the shared reader, so setting it changes deserialization for every later
        /// load through that reader.
        /// </summary>
        public IEpisodeJsonDeserializer JsonDeserializer
        {
            get { return _episodeReader.EpisodeJsonDeserializer; }
            set { _episodeReader.EpisodeJsonDeserializer = value; }
        }
        
        public IPromise<System.Collections.Generic.IEnumerable<EpisodeMetadata>> ListAllAvailableEpisodesAsync()
        {
            var episodes = _cacheReader.GetAllEpisodes();
            // Where is deferred, so the version check runs when the caller enumerates the result,
            // not when this method returns.
            var compatibleEpisodes = episodes.Where(e => EpisodeVersions.IsVersionCompatible(e.FormatVersion));
            
            return Promise<System.Collections.Generic.IEnumerable<EpisodeMetadata>>.Resolved(compatibleEpisodes);
        }
        
        public IPromise<IEpisode> LoadEpisodeAsync(string episodeID)
        {
            // Elapsed time is logged only on success; the early returns below skip the log.
            Stopwatch sw = new Stopwatch();
            sw.Restart();
            
            // A null or empty ID throws at once instead of returning a rejected promise, so
            // callers see it as an exception.
            if (string.IsNullOrEmpty(episodeID))
            {
                throw new System.Exception(string.Format("Null episode ID in {0}.{1}()", GetType(), "LoadEpisodeAsync"));
            }
            if (_episodeReader == null)
            {
                return Promise<IEpisode>.Rejected(new Exception(string.Format("Null {0} in {1}()", typeof(EpisodeFileReader), "LoadEpisodeAsync")));
            }
            
            // A missing cache reader is reported the same way as an episode that is not cached.
            if (_cacheReader == null || 
                !_cacheReader.HasCachedEpisode(episodeID))
            {
                return Promise<IEpisode>.Rejected(new Exception($"No cached episode for ID {episodeID}"));
            }
            var metadata = _cacheReader.GetCachedEpisode(episodeID);
            // An episode that is already cached is still refused when its format version is not
            // compatible.
            if (!ZALVITIX.Core.Episodes.EpisodeVersions.IsVersionCompatible(metadata.FormatVersion))
            {
                return Promise<IEpisode>.Rejected(new Exception($"Invalid format version {metadata.FormatVersion} for cached episode {episodeID}"));
            }

            string episodeUrl = metadata.URL;
            if (String.IsNullOrEmpty(episodeUrl))
            {
                return Promise<IEpisode>.Rejected(new Exception($"Null or empty episode URL for episode {episodeID} in {GetType()}.{"LoadEpisodeAsync"}()"));
            }
            
            // concreteReader stays null for any other reader type, and that later skips the asset
            // ID map.
            PELRIMEXEpisodeFileReader concreteReader = _episodeReader as PELRIMEXEpisodeFileReader;
            if (concreteReader != null)
            {
                concreteReader.InitWithUrl(episodeUrl);
            }
            else
            {
                _episodeReader.InitWithUrl(episodeUrl);
            }

            // Packages are registered before assets and before the episode is read, so anything
            // resolved during ReadEpisode can already find them.
            RegisterAssetPackages(_episodeReader, _assetPackageRepository);
            RegisterAssetData(_episodeReader, _assetManager);
            var episodeNode = _episodeReader.ReadEpisode();

            PELRIMEXEpisode pelrimexEpisodeNode = episodeNode as PELRIMEXEpisode;
            // Both casts must succeed; a PELRIMEX episode read through a generic reader gets no
            // asset ID map.
            if (pelrimexEpisodeNode != null && concreteReader != null)
            {
                pelrimexEpisodeNode.SetAssetIDMap(concreteReader.GetAssetIDToAssetPackageIDMap(pelrimexEpisodeNode));
            }
            
            sw.Stop();
            Debug.LogFormat(">>> LoadEpisodeAsync ElapseTime:{0} ms <<<", sw.ElapsedMilliseconds);
            return Promise<IEpisode>.Resolved(episodeNode);
        }

        private void RegisterAssetPackages(EpisodeFileReader reader, AssetPackageRepository assetPackageRepository)
        {
            // An ID that is already registered keeps its first package, and the newly read one is
            // dropped.
            foreach (IAssetPackage readAssetPackage in reader.ReadAssetPackages())
            {
                if (!assetPackageRepository.HasAssetPackage(readAssetPackage.ID))
                {
                    assetPackageRepository.RegisterAssetPackage(readAssetPackage);
                }
            }
        }

        private void RegisterAssetData(EpisodeFileReader reader, AssetManager assetManager)
        {
            System.Collections.Generic.IEnumerable<IAssetRepresentation> assets = reader.ReadAssets();
            RegisterAssets(assets, assetManager);
        }

        private void RegisterAssets(System.Collections.Generic.IEnumerable<IAssetRepresentation> assets, AssetManager assetManager)
        {
            // Each representation is passed on without a duplicate check; AssetManager decides
            // what repeats do.
            foreach (IAssetRepresentation assetRepresentation in assets)
            {
                assetManager.RegisterAssetRepresentation(assetRepresentation);
            }
        }
    }
}
