/*
 * Runs the portal client against a PortalServer that the constructor sets up with one user, one
 * graphic-novel project and one export target. The export target's package is the zip built by
 * EpisodeZip. Login goes through LoginController. PortalSource wires a GamebookPortalEpisodeSource
 * to a file-backed episode registry, an EpisodeCacheWriter and an EpisodeFileReader. An exported
 * episode is written to the cache and can then be played by an EpisodePlaybackController that
 * reads through CacheEpisodeSource. The Await helpers pump the engine until a promise settles and
 * rethrow rejections, and Dispose fails the test on any exception the engine caught before closing
 * the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using GamebookPortal;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Authentication;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Localization;

namespace Tests.Portal
{
    /// <summary>
    /// The authoring portal jobs of 001 against the portal stand-in: log in, list the episodes,
    /// export one into the cache and play it from there.
    /// </summary>
    public class PortalTests : EngineTest
    {
        private const string ConfigFileName = "episode-config.json";
        private readonly PortalServer _portal = new PortalServer();

        public PortalTests()
        {
            _portal.AddUser("editor", "secret");
            _portal.AddProject("p1", "Harbour", "graphic-novel");
            _portal.AddExportTarget("p1", "t1", "Chapter 1", EpisodeZip("episode-1"));
        }

        public override void Dispose()
        {
            Assert.Empty(Engine.CaughtExceptions);
            _portal.Dispose();
            base.Dispose();
        }

        [Fact]
        public void Login_GivesSessionForRightPassword_AndRefusesWrongOne()
        {
            var controller = new LoginController();
            var failures = new List<string>();
            controller.LoginFailed += failures.Add;

            // The right password yields a session for the portal URL carrying a SESSION_ID cookie.
            // A wrong password yields no session and an error text, which LoginFailed also
            // receives exactly once.
            var session = Login(controller, "secret", out string error);
            Assert.Null(error);
            Assert.Equal(_portal.Url, session.Url);
            Assert.Matches("^SESSION_ID=\\w+$", session.Cookie);

            session = Login(controller, "wrong", out error);
            Assert.Null(session);
            Assert.Equal("Invalid username or password", error.Trim());
            Assert.Equal(new[] { error }, failures);
        }

        [Fact]
        public void ListAllAvailableEpisodes_LogsInAndListsExportTargets()
        {
            // The source is expected to log in by itself, through the LoginGuiRequested handler
            // that PortalSource installs, before listing targets.
            var episodes = Await(PortalSource(out _).ListAllAvailableEpisodesAsync());

            var episode = Assert.Single(episodes);
            Assert.Equal("t1", episode.ID);
            // ExportTargetsDeserializer builds the name as the project name, a colon and the
            // target name. The URL is the target's exportUrl.
            Assert.Equal("Harbour: Chapter 1", episode.Name);
            Assert.Equal(_portal.Url + "/export/p1/episodeZip/t1", episode.URL);
        }

        [Fact]
        public void LoadEpisode_ExportsIntoCache_ThenPlaysFirstNodeFromCache()
        {
            var source = PortalSource(out Game game);
            // Listing runs before loading so the source knows target t1. The loaded episode
            // carries the package's own ID, episode-1, not the target ID.
            Await(source.ListAllAvailableEpisodesAsync());

            var loaded = Await(source.LoadEpisodeAsync("t1"));
            Assert.Equal("episode-1", loaded.ID);
            Assert.True(Time.time >= 30f, "the exporter polls every 15 s until the export is DONE");

            var modules = new List<string>();
            game.Callbacks.OnStartModule += module => modules.Add(module.ID);
            // Playback looks up episode-1 in the same registry that the export wrote into, so this
            // succeeds only if LoadEpisodeAsync cached the episode.
            Await(game.Playback.LoadAndPlayEpisodeAsync("episode-1"));

            Assert.Equal("node-1", game.Playback.CurrentEpisode.CurrentNode.ID);
            Assert.Equal(new[] { "module-1" }, modules);
        }

        [Fact]
        public void LoadEpisode_FetchingLatest_ReusesFinishedExport_OrExportsWhenNone()
        {
            var source = PortalSource(out _);
            // With SetStrategy(true), the two loads are expected to differ in time. The first
            // waits for a new export to finish. The second, timed from the end of the first,
            // returns within a second.
            source.SetStrategy(true);
            Await(source.ListAllAvailableEpisodesAsync());

            Assert.Equal("episode-1", Await(source.LoadEpisodeAsync("t1")).ID);
            var exported = Time.time;
            Assert.True(exported >= 30f, "no export yet: a new one is made and polled");

            Assert.Equal("episode-1", Await(source.LoadEpisodeAsync("t1")).ID);
            Assert.True(Time.time - exported < 1f, "the finished export is downloaded again at once");
        }

        /// <summary>
        /// Calls StartLogin and pumps frames until its callback fires. It returns the callback's
        /// session and error message exactly as they came.
        /// </summary>
        private GamebookPortalSession Login(LoginController controller, string password, out string error)
        {
            bool done = false;
            GamebookPortalSession result = null;
            string message = null;
            controller.StartLogin((session, e) => { result = session; message = e; done = true; },
                new GamebookPortalLoginData { TargetUrl = _portal.Url, Username = "editor", Password = password });
            Assert.True(Engine.RunUntil(() => done));
            error = message;
            return result;
        }

        /// <summary>
        /// Both the Then and the Catch branch set done. A promise still pending when RunUntil gives
        /// up fails the assertion, and a rejection is rethrown wrapped, so the test reports its
        /// cause.
        /// </summary>
        private static T Await<T>(RSG.IPromise<T> promise)
        {
            T value = default(T);
            Exception error = null;
            bool done = false;
            promise.Then(v => { value = v; done = true; }).Catch(e => { error = e; done = true; });
            Engine.RunUntil(() => done);
            Assert.True(done, "promise still pending");
            if (error != null) throw new Exception("rejected", error);
            return value;
        }

        private static void Await(RSG.IPromise promise)
        {
            // An untyped promise is routed through the typed helper by mapping its completion to a
            // resolved true.
            Await(promise.Then(() => RSG.Promise<bool>.Resolved(true)));
        }

        /// <summary>The parts of a game that the episode sources share (the client's wiring, cut down).</summary>
        private class Game
        {
            public GamebookCallbacks Callbacks = new GamebookCallbacks();
            public AssetManager Assets = new AssetManager();
            public AssetPackageRepository Packages = new AssetPackageRepository();
            /// <summary>
            /// The cache writer and the cache reader share this file-backed episode list, which is
            /// what lets a portal export be played from the cache.
            /// </summary>
            public IBaseContainer<EpisodeMetadata> Registry;
            public EpisodeFileReader Reader;
            public EpisodePlaybackController Playback;
        }

        private GamebookPortalEpisodeSource PortalSource(out Game game)
        {
            var g = game = new Game();
            // Episode metadata is persisted to episodes.json under the persistent data path, so
            // the writer's entries survive for the reader.
            g.Registry = new JsonFileBaseContainer<EpisodeMetadata>(Path.Combine(Application.persistentDataPath, "episodes.json"),
                new EpisodeMetadataJsonDeserializer(ZALVITIX.Core.Utils.UrlUtils.GetPersistentDataUrl), new EpisodeMetadataJsonSerializer());
            var writer = new EpisodeCacheWriter(new EpisodeCacheWriter.Settings
            {
                RootPath = Application.persistentDataPath, EpisodesDirectory = "Episodes", EpisodeConfigFileName = ConfigFileName, PlatformName = "android"
            }, null, null, null, g.Registry);

            // The lambda reads g.Playback only when it is called, so it can be created before
            // Playback is assigned further down.
            var dependencies = new EpisodeDeserializerDependenciesProvider(() => g.Playback.CurrentEpisode);
            var languages = new LanguageSettingsController(new LanguageSettingsController.Settings { defaultLanguageID = "en", languageDataArray = new LanguageData[0] });
            var assetFactory = new AssetFactory(dependencies, g.Packages);
            g.Reader = new EpisodeFileReader(ConfigFileName, g.Callbacks, languages)
            {
                EpisodeJsonDeserializer = new EpisodeFactory(dependencies, g.Callbacks, g.Assets).CreateEpisodeDeserializer(JsonUtils.ParseJsonSchema("{}")),
                AssetPackageJsonDeserializer = assetFactory.CreateAssetPackageDeserializer(),
                AssetJsonDeserializer = assetFactory.CreateAssetRepresentationDeserializer()
            };
            var cache = new CacheEpisodeSource(new EpisodeCacheReader(g.Registry), g.Reader, g.Assets, g.Packages);
            g.Playback = new EpisodePlaybackController(cache, g.Packages, g.Assets, new StagingManager());

            var login = new LoginController();
            // Whenever the source asks for the login GUI, this handler logs in directly with the
            // fixture credentials, so no UI is involved.
            login.LoginGuiRequested += () => login.Login(new GamebookPortalLoginData { TargetUrl = _portal.Url, Username = "editor", Password = "secret" });
            var metadata = new JsonDeserializerGroup<IEnumerable<EpisodeMetadata>>();
            // The project type graphic-novel, which the constructor gives project p1, selects
            // ExportTargetsDeserializer for that project's JSON.
            metadata.SetDeserializer("graphic-novel", new ExportTargetsDeserializer());
            return new GamebookPortalEpisodeSource(writer, g.Reader, login, g.Assets, g.Packages, metadata, 120f);
        }

        private class EpisodeFactory : BaseEpisodeDeserializerFactory
        {
            /// <summary>
            /// Gives the base factory the episode dependencies, the callbacks and the asset
            /// manager, and passes null for its last two arguments.
            /// </summary>
            public EpisodeFactory(IDeserializerDependenciesProvider dependencies, GamebookCallbacks callbacks, AssetManager assets)
                : base(dependencies, callbacks, assets, null, null)
            {
            }
        }

        private class AssetFactory : BaseAssetDeserializerFactory
        {
            public AssetFactory(IDeserializerDependenciesProvider dependencies, AssetPackageRepository packages)
                : base(dependencies, packages, new NoPlaceholders(), null, null, null)
            {
            }
        }

        private class NoPlaceholders : IPlaceholderAssetDataSource
        {
            /// <summary>
            /// Returns no placeholder for any asset type; the package built by EpisodeZip declares
            /// no assets.
            /// </summary>
            public PlaceholderAssetData GetPlaceholderAssetData<T>() where T : class, IAssetInstance
            {
                return null;
            }
        }

        /// <summary>One episode per export target of a project, as the client's debug console reads them.</summary>
        private class ExportTargetsDeserializer : IJsonDeserializer<IEnumerable<EpisodeMetadata>>
        {
            public IEnumerable<EpisodeMetadata> FromJson(JToken project)
            {
                // Each export target becomes one EpisodeMetadata, with the target's _id as its ID,
                // its exportUrl as its URL and the current time as its timestamp.
                return project["exportTargets"].Select(t => new EpisodeMetadata((string)t["_id"], project["name"] + ": " + t["name"],
                    ZALVITIX.Core.Utils.Timestamp.UtcNow, null, null, (string)t["exportUrl"])).ToList();
            }
        }

        /// <summary>An episode package: config, one module on one end node, no assets.</summary>
        private static byte[] EpisodeZip(string id)
        {
            // The config names the other three files. The episode has one module and a single
            // node, node-1, which is both the initial node and an end node with no transitions.
            var files = new Dictionary<string, string>
            {
                [ConfigFileName] = "{\"formatVersion\":\"2.2\",\"id\":\"" + id + "\",\"episodePath\":\"episode.json\",\"assetPackagesPath\":\"asset-packages.json\",\"assetsPath\":\"assets.json\"}",
                ["episode.json"] = "{\"id\":\"" + id + "\",\"title\":\"Harbour\",\"language\":\"en\",\"initialNodeId\":\"node-1\",\"initialGameState\":[],\"feedback\":[],\"conditions\":[],\"components\":[]," +
                    "\"modules\":[{\"id\":\"module-1\",\"title\":\"Quay\",\"componentPelrimex\":[]}]," +
                    "\"nodes\":[{\"id\":\"node-1\",\"label\":\"Quay\",\"moduleId\":\"module-1\",\"isEnd\":true,\"isDeadEnd\":false,\"transitions\":[]}]}",
                ["asset-packages.json"] = "[]",
                ["assets.json"] = "[]"
            };
            using (var stream = new MemoryStream())
            {
                // The archive is disposed before ToArray so that it writes its final records into
                // the stream; reading the buffer any earlier would give an incomplete zip. Each
                // entry is written as UTF-8 without a byte order mark, so the JSON files begin
                // with their first brace.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                    foreach (var file in files)
                        using (var entry = new StreamWriter(zip.CreateEntry(file.Key).Open(), new UTF8Encoding(false)))
                            entry.Write(file.Value);
                return stream.ToArray();
            }
        }
    }
}
