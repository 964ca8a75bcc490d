/*
 * Builds the content caches for episodes, asset packages and downloadables, each backed by two
 * manifests: one file under the persistent data path and one read from streaming assets. For each
 * kind it makes a reader over each location, and a composite reader combines the two with the
 * persistent reader passed first. Writers target the persistent data path only and share the same
 * persistent manifest containers that the persistent readers wrap. The episode cache writer also
 * serves as this class's progress loader: its progress values and loading events are exposed
 * through forwarding members, and ClearCache empties all three writers.
 */
using System;
using System.IO;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.GameSparks;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class RuntimeCacheController : IProgressItemLoader
    {
        /// <summary>
        /// The three manifest names are looked up under both the persistent data path and streaming
        /// assets; the directory and config names below are used only by the persistent writers.
        /// </summary>
        private const string _episodeManifestFileName = "episodes.json";
        private const string _assetPackageManifestFileName = "asset-packages.json";
        private const string _downloadablesManifestFileName = "gamesparks-downloadables.json";
        private const string _episodesDirectoryName = "Episodes";
        private const string _assetPackageDirectoryName = "AssetPackages";
        private const string _downloadablesDirectoryName = "GameSparksDownloadables";
        private const string _imagesDirectoryName = "Images";
        private const string _episodeConfigFileName = "episode-config.json";

        /// <summary>
        /// The episode cache writer, seen through its loader interface; every IProgressItemLoader
        /// member of this class forwards to it.
        /// </summary>
        private readonly IProgressItemLoader _progressItemLoader;

        public RuntimeCacheController(IJsonDeserializer<IUrlResolver> urlResolverDeserializer)
        {
            // Persistent containers are file-backed at these paths. The episode deserializer takes
            // a URL-building function, while the asset package and downloadable deserializers take
            // a root path.
            string persistentEpisodeManifestPath = Path.Combine(Application.persistentDataPath, _episodeManifestFileName);
            var persistentEpisodeContainer = new JsonFileBaseContainer<EpisodeMetadata>(persistentEpisodeManifestPath,
                new EpisodeMetadataJsonDeserializer(UrlUtils.GetPersistentDataUrl), new EpisodeMetadataJsonSerializer());

            var persistentAssetPackageContainer = new JsonFileBaseContainer<AssetPackageMetadata>(
                Path.Combine(Application.persistentDataPath, _assetPackageManifestFileName),
                new AssetPackageMetadataJsonDeserializer(Application.persistentDataPath), new AssetPackageMetadataJsonSerializer());

            var persistentDownloadablesContainer = new JsonFileBaseContainer<IDownloadableMetadata>(
                Path.Combine(Application.persistentDataPath, _downloadablesManifestFileName),
                new DownloadableJsonDeserializer(Application.persistentDataPath), new DownloadableJsonSerializer());

            // Streaming-assets containers are built from manifest text read once here, rather than
            // from a path.
            var streamingAssetsEpisodeManifestString = ReadStreamingAssetsManifestJsonString(_episodeManifestFileName);

            var streamingAssetsEpisodeContainer = new JsonBaseContainer<EpisodeMetadata>(streamingAssetsEpisodeManifestString,
                new EpisodeMetadataJsonDeserializer(UrlUtils.GetStreamingAssetsUrl), new EpisodeMetadataJsonSerializer());

            var streamingAssetsAssetPackageContainer = new JsonBaseContainer<AssetPackageMetadata>(
                ReadStreamingAssetsManifestJsonString(_assetPackageManifestFileName),
                new AssetPackageMetadataJsonDeserializer(Application.streamingAssetsPath),
                new AssetPackageMetadataJsonSerializer());

            var streamingAssetsDownloadablesContainer = new JsonBaseContainer<IDownloadableMetadata>(
                ReadStreamingAssetsManifestJsonString(_downloadablesManifestFileName),
                new DownloadableJsonDeserializer(Application.streamingAssetsPath), new DownloadableJsonSerializer());

            // Each composite takes the persistent reader first and the streaming-assets reader
            // second.
            this.PersistentDataEpisodeCacheReader = new EpisodeCacheReader(persistentEpisodeContainer);
            this.StreamingAssetsEpisodeCacheReader = new EpisodeCacheReader(streamingAssetsEpisodeContainer);
            this.EpisodeCacheReader = new CompositeEpisodeCacheReader(this.PersistentDataEpisodeCacheReader,
                    this.StreamingAssetsEpisodeCacheReader);

            this.PersistentDataAssetPackageCacheReader = new AssetPackageCacheReader(persistentAssetPackageContainer);
            this.StreamingAssetsAssetPackageCacheReader = new AssetPackageCacheReader(streamingAssetsAssetPackageContainer);
            this.AssetPackageCacheReader = new CompositeAssetPackageCacheReader(this.PersistentDataAssetPackageCacheReader,
                this.StreamingAssetsAssetPackageCacheReader);

            // Both downloadable readers are given the composite episode reader, so that reader has
            // to be built first.
            this.PersistentDataDownloadableCacheReader = new DownloadableCacheReader(persistentDownloadablesContainer,
                this.EpisodeCacheReader);
            this.StreamingAssetsDownloadableCacheReader = new DownloadableCacheReader(streamingAssetsDownloadablesContainer,
                this.EpisodeCacheReader);

            this.DownloadableCacheReader = new CompositeDownloadableCacheReader(this.PersistentDataDownloadableCacheReader,
                this.StreamingAssetsDownloadableCacheReader);

            // Writer settings all point at Application.persistentDataPath; nothing here writes to
            // streaming assets.
            var assetPackageCacheWriterSettings = new AssetPackageCacheWriter.Settings
            {
                RootPath = Application.persistentDataPath,
                AssetPackageDirectoryName = _assetPackageDirectoryName,
            };
            var assetPackageCacheWriter = new AssetPackageCacheWriter(assetPackageCacheWriterSettings, persistentAssetPackageContainer);

            var episodeCacheWriterSettings = new EpisodeCacheWriter.Settings
            {
                RootPath = Application.persistentDataPath,
                EpisodesDirectory = _episodesDirectoryName,
                EpisodeConfigFileName = _episodeConfigFileName,
                PlatformName = TargetPlatform.GetName(Application.platform),
            };

            // The download manager singleton reads through the composite asset package reader and
            // writes through the persistent-only writer.
            Singleton<PELRIMEXAssetPackageDownloadManager>.Instance.SetAssetPackageCache(
            this.AssetPackageCacheReader, assetPackageCacheWriter);
            // The episode writer gets the same persistent episode container that
            // PersistentDataEpisodeCacheReader wraps, along with the asset package reader and
            // writer it works with.
            var episodeCacheWriter = new PELRIMEX.Adapter.PELRIMEXEpisodeCacheWriter(episodeCacheWriterSettings,
                this.AssetPackageCacheReader, assetPackageCacheWriter, urlResolverDeserializer, persistentEpisodeContainer);
            _progressItemLoader = episodeCacheWriter;

            var downloadableCacheWriterSettings = new DownloadableCacheWriter.Settings
            {
                AbsoluteRootPath = Application.persistentDataPath,
                DownloadablesDirectoryName = _downloadablesDirectoryName,
                ImageDirectoryName = _imagesDirectoryName,
            };
            // It writes into the same persistent downloadables container as
            // PersistentDataDownloadableCacheReader and is handed the episode cache writer, so
            // that writer has to exist first.
            var persistentDownloadableCacheWriter = new DownloadableCacheWriter(downloadableCacheWriterSettings,
                    persistentDownloadablesContainer, episodeCacheWriter);

            this.EpisodeCacheWriter = episodeCacheWriter;
            this.AssetPackageCacheWriter = assetPackageCacheWriter;
            this.DownloadableCacheWriter = persistentDownloadableCacheWriter;
        }

        /// <summary>
        /// Composite readers that cover both locations; the per-location readers are also exposed
        /// below.
        /// </summary>
        public IEpisodeCacheReader EpisodeCacheReader { get; private set; }
        public IAssetPackageCacheReader AssetPackageCacheReader { get; private set; }
        public IDownloadableCacheReader DownloadableCacheReader { get; private set; }

        public IEpisodeCacheWriter EpisodeCacheWriter { get; private set; }
        public IAssetPackageCacheWriter AssetPackageCacheWriter { get; private set; }
        public IDownloadableCacheWriter DownloadableCacheWriter { get; private set; }

        public IEpisodeCacheReader PersistentDataEpisodeCacheReader { get; private set; }
        public IAssetPackageCacheReader PersistentDataAssetPackageCacheReader { get; private set; }
        public IDownloadableCacheReader PersistentDataDownloadableCacheReader { get; private set; }

        public IEpisodeCacheReader StreamingAssetsEpisodeCacheReader { get; private set; }
        public IAssetPackageCacheReader StreamingAssetsAssetPackageCacheReader { get; private set; }
        public IDownloadableCacheReader StreamingAssetsDownloadableCacheReader { get; private set; }

        /// <summary>
        /// These progress values come straight from the episode cache writer.
        /// </summary>
        public bool IsAlwaysRequired
        {
            get { return this._progressItemLoader.IsAlwaysRequired; }
        }

        public float LoadingWeight
        {
            get { return this._progressItemLoader.LoadingWeight; }
        }

        public float CurrentLoadingProgress
        {
            get { return this._progressItemLoader.CurrentLoadingProgress; }
        }

        /// <summary>
        /// Handlers are attached to and removed from the episode cache writer's own events, so
        /// subscribing here is the same as subscribing to that writer.
        /// </summary>
        public event Action<IProgressItemLoader, LoadingStartedEventArgs> LoadingStarted
        {
            add { this._progressItemLoader.LoadingStarted += value; }
            remove { this._progressItemLoader.LoadingStarted -= value; }
        }

        public event Action<IProgressItemLoader, ItemLoadingEventArgs> ItemLoading
        {
            add { this._progressItemLoader.ItemLoading += value; }
            remove { this._progressItemLoader.ItemLoading -= value; }
        }

        public event Action<IProgressItemLoader, ItemLoadedEventArgs> ItemLoaded
        {
            add { this._progressItemLoader.ItemLoaded += value; }
            remove { this._progressItemLoader.ItemLoaded -= value; }
        }

        public event Action<IProgressItemLoader, LoadingFinishedEventArgs> LoadingFinished
        {
            add { this._progressItemLoader.LoadingFinished += value; }
            remove { this._progressItemLoader.LoadingFinished -= value; }
        }

        /// <summary>
        /// Clears the data managed by the three writers only; the streaming-assets manifests are
        /// not touched.
        /// </summary>
        public void ClearCache()
        {
            this.EpisodeCacheWriter.ClearCache();
            this.AssetPackageCacheWriter.ClearCache();
            this.DownloadableCacheWriter.ClearCache();
        }

        /// <summary>
        /// Returns an empty string when no manifest exists at the streaming-assets URL built for
        /// this file name.
        /// </summary>
        private string ReadStreamingAssetsManifestJsonString(string fileName)
        {
            string jsonString = string.Empty;
            string streamingAssetsManifestPath = UrlUtils.GetStreamingAssetsUrl(fileName);
            if (FileUtils.Exists(streamingAssetsManifestPath))
            {
                jsonString = FileUtils.ReadAllText(streamingAssetsManifestPath);
            }

            return jsonString;
        }
    }
}
