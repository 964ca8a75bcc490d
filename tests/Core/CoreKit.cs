/*
 * Joins the core engine's caches, deserializers, episode source and playback into one Client for
 * the core tests. Small implementations fill the factory hooks: an episode factory with no extra
 * kinds, URL resolvers that read "value", and placeholders that are always one image. All of a
 * Client's stored data lives in files under persistentDataPath, so two Clients made in turn see
 * the same cached episodes. SaveStates adds an episode save-state controller over PlayerPrefs.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Utils;
using Attribute = ZALVITIX.Core.Attribute;

namespace Tests.Core
{
    /// <summary>The episode factory as a program subclasses it: no custom kinds, no premium tiers.</summary>
    internal class EpisodeFactory : BaseEpisodeDeserializerFactory
    {
        /// <summary>
        /// The lambda returns null for every ID, and the last argument is null.
        /// </summary>
        public EpisodeFactory(IDeserializerDependenciesProvider provider, GamebookCallbacks callbacks, AssetManager assets)
            : base(provider, callbacks, assets, id => null, null)
        {
        }
    }

    internal class AssetFactory : BaseAssetDeserializerFactory
    {
        public AssetFactory(IDeserializerDependenciesProvider provider, AssetPackageRepository packages, IAssetPackageCacheReader reader, IAssetPackageCacheWriter writer)
            : base(provider, packages, new Placeholders(), reader, writer, new UrlResolvers())
        {
        }
    }

    /// <summary>A package's platform entry holds its URL under "value" (as 002's absolute-url entries do).</summary>
    internal class UrlResolvers : IJsonDeserializer<IUrlResolver>
    {
        /// <summary>
        /// Only "value" is read, and Data.WriteEpisode puts the image file's URL there.
        /// </summary>
        public IUrlResolver FromJson(JToken json)
        {
            return new DefaultUrlResolver(json.Value<string>("value"));
        }
    }

    internal class Placeholders : IPlaceholderAssetDataSource
    {
        public PlaceholderAssetData GetPlaceholderAssetData<T>() where T : class, IAssetInstance
        {
            // Every asset type T gets a new image placeholder instance with the name
            // "placeholder".
            return new PlaceholderAssetData(ScriptableObject.CreateInstance<PlaceholderImageAssetInstance>(), "placeholder");
        }
    }

    /// <summary>
    /// 001's pieces joined the way 002's ClientInstaller and RuntimeCacheController join them:
    /// caches under persistentDataPath, a cache episode source and the playback controller.
    /// </summary>
    internal class Client
    {
        public readonly GamebookCallbacks Callbacks = new GamebookCallbacks();
        public readonly AssetManager Assets = new AssetManager();
        public readonly AssetPackageRepository Packages = new AssetPackageRepository();
        public readonly StagingManager Staging = new StagingManager();
        public readonly LanguageSettingsController Languages;
        /// <summary>
        /// Episode metadata kept in episodes.json: the cache writer adds to it and the cache reader
        /// behind Source lists from it.
        /// </summary>
        public readonly IBaseContainer<EpisodeMetadata> Episodes;
        public readonly EpisodeFactory EpisodeFactory;
        public readonly EpisodeFileReader Reader;
        public readonly CacheEpisodeSource Source;
        public readonly EpisodeCacheWriter CacheWriter;
        public readonly EpisodePlaybackController Playback;

        public Client()
        {
            string root = Application.persistentDataPath;
            // The lambda reads Playback only when called, and Playback is assigned last, so a call
            // during construction would see null.
            var provider = new EpisodeDeserializerDependenciesProvider(() => Playback.CurrentEpisode);
            Episodes = new JsonFileBaseContainer<EpisodeMetadata>(Path.Combine(root, "episodes.json"),
                new EpisodeMetadataJsonDeserializer(UrlUtils.GetPersistentDataUrl), new EpisodeMetadataJsonSerializer());
            // One package registry file backs both the package reader and the writer, so packages
            // written while caching are visible to later lookups.
            var packageRegistry = new JsonFileBaseContainer<AssetPackageMetadata>(Path.Combine(root, "asset-packages.json"),
                new AssetPackageMetadataJsonDeserializer(root), new AssetPackageMetadataJsonSerializer());
            var packageReader = new AssetPackageCacheReader(packageRegistry);
            var packageWriter = new AssetPackageCacheWriter(new AssetPackageCacheWriter.Settings { RootPath = root, AssetPackageDirectoryName = "AssetPackages" }, packageRegistry);
            // The config file name must match the one given to EpisodeFileReader and the one
            // written by Data.WriteEpisode.
            CacheWriter = new EpisodeCacheWriter(new EpisodeCacheWriter.Settings
            {
                RootPath = root, EpisodesDirectory = "Episodes", EpisodeConfigFileName = "episode-config.json",
                PlatformName = TargetPlatform.GetName(Application.platform),
            }, packageReader, packageWriter, new UrlResolvers(), Episodes);

            // English and German match the two XLIFF files Data writes, with English as the
            // default.
            Languages = new LanguageSettingsController(new LanguageSettingsController.Settings
            {
                defaultLanguageID = "en", languageDataArray = new[] { Language("en"), Language("de") },
            });
            EpisodeFactory = new EpisodeFactory(provider, Callbacks, Assets);
            var assetFactory = new AssetFactory(provider, Packages, packageReader, packageWriter);
            // Episode JSON is checked against Data.Schema before it is deserialized into an
            // episode.
            Reader = new EpisodeFileReader("episode-config.json", Callbacks, Languages)
            {
                EpisodeJsonDeserializer = EpisodeFactory.CreateEpisodeDeserializer(JsonUtils.ParseJsonSchema(Data.Schema)),
                AssetPackageJsonDeserializer = assetFactory.CreateAssetPackageDeserializer(),
                AssetJsonDeserializer = assetFactory.CreateAssetRepresentationDeserializer(),
            };
            // Source reads the same Episodes container the writer fills, and shares the asset
            // manager and package repository with Playback.
            Source = new CacheEpisodeSource(new EpisodeCacheReader(Episodes), Reader, Assets, Packages);
            Playback = new EpisodePlaybackController(Source, Packages, Assets, Staging);
        }

        /// <summary>Episode save states in PlayerPrefs, with the serializers ClientInstaller registers for 001's types.</summary>
        public EpisodeSaveStateController SaveStates()
        {
            // PlayerPrefs are initialised before the controller reads or writes them.
            VersionedPlayerPrefs.Init(1);
            var writer = new JsonWriter();
            writer.SetSerializer(new EpisodeSaveStateJsonSerializer(), typeof(EpisodeSaveState));
            writer.SetSerializer(new KeyMarkerJsonSerializer(), typeof(KeyMarker));
            writer.SetSerializer(new AttributeJsonSerializer(), typeof(Attribute));
            writer.SetSerializer(new TextMarkerJsonSerializer(), typeof(TextMarker));
            writer.SetSerializer(new AchievementMarkerJsonSerializer(), typeof(AchievementMarker));
            writer.SetSerializer(new AssetIdMarkerJsonSerializer(), typeof(AssetIdMarker));
            // The same item group, built with null, fills both item deserializer slots, and
            // markers use the episode factory's deserializer.
            var items = new JsonDeserializerGroup<ISaveStateItem>(null);
            return new EpisodeSaveStateController(new EpisodeSaveStateJsonDeserializer(items, items, EpisodeFactory.GetMarkerDeserializer()), writer);
        }

        private static LanguageData Language(string id)
        {
            var data = ScriptableObject.CreateInstance<LanguageData>();
            // The ID is concatenated into the JSON unescaped, so it must not contain quotes.
            JsonUtility.FromJsonOverwrite("{\"_id\":\"" + id + "\",\"_displayName\":\"" + id + "\"}", data);
            return data;
        }
    }
}
