/*
 * Tests of the rules, branches and error paths under the engine's jobs: restarting an episode, the
 * order of module state changes, camera movement on a transition, saving markers with empty
 * titles, and the cache writer and cache source's checks on format version, episode ID and package
 * timestamp. NewClient writes the episode into the test's ep1 folder on every call, can overwrite
 * its episode.json with given JSON, and registers it as ep1. Zip builds a minimal episode archive,
 * and CacheError returns the error that caching an archive gave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Utils;

namespace Tests.Core
{
    /// <summary>Rules, branches and error paths that the jobs of the gamebook engine rest on.</summary>
    public class RuleTests : EngineTest
    {
        /// <summary>
        /// Writes the episode again on every call. If episodeJson is given it replaces the written
        /// episode.json, so a test can play a changed copy of the episode.
        /// </summary>
        private Client NewClient(string episodeJson = null)
        {
            var folder = Data.WriteEpisode(TempFolder("ep1"));
            if (episodeJson != null)
                File.WriteAllText(Path.Combine(folder, "episode.json"), episodeJson);
            var client = new Client();
            client.Episodes.Add(new EpisodeMetadata("ep1", "Pilot", Timestamp.UtcNow, "2.2", folder, UrlUtils.GetFileUrl(folder)));
            return client;
        }

        [Fact]
        public void RestartReplaysFromInitialNodeWithResetMarkers()
        {
            var client = NewClient();
            var events = new List<string>();
            client.Playback.EpisodePlaybackFinished += e => events.Add("finished");
            // Records each module start as ID and courage value, read from the episode current at
            // that moment.
            client.Callbacks.OnStartModule += m => events.Add(m.ID + ":" + ((IMarker<int>)client.Playback.CurrentEpisode.GameState.Get("courage")).Value);
            client.Playback.LoadAndPlayEpisodeAsync("ep1").Done();
            Engine.RunUntil(() => events.Contains("finished"), 300);

            Assert.True(client.Playback.RestartEpisode("ep1"));
            Engine.RunUntil(() => events.Count(e => e == "finished") == 2, 300);

            // The second run shows courage back at 5 when m1 starts, so restarting resets markers
            // to their initial values and doesn't carry over the first run's 10.
            Assert.Equal(new[] { "m1:5", "m2:10", "finished", "m1:5", "m2:10", "finished" }, events);
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void ModulesPassTheirStatesInOrderAndEndingOneIsNotPlayedAgain()
        {
            var client = NewClient();
            var entered = new List<string>();
            // States are hooked when loading finishes, before any module initializes. The foreach
            // variable is new in each iteration, so each lambda adds its own module's ID.
            client.Playback.EpisodeLoadFinished += e =>
            {
                foreach (Module module in e.Modules)
                    foreach (var state in new[] { module.Initializing, module.Ready, module.Playing, module.Paused, module.Finished, module.Uninitializing, module.Uninitialized })
                        state.OnEnter += s => entered.Add(module.ID + " " + s.Name);
            };
            bool finished = false;
            client.Playback.EpisodePlaybackFinished += e => finished = true;
            client.Playback.LoadAndPlayEpisodeAsync("ep1").Done();
            Engine.RunUntil(() => finished, 300);

            // m1's fork fires as m1 enters Playing: m2 initializes and m1 ends before Playing's
            // OnEnter is raised, and the rest of m1's Play is dropped (no second Ready, Playing).
            Assert.Equal(new[]
            {
                "m1 Initializing", "m1 Ready", "m2 Initializing", "m2 Ready", "m1 Finished", "m1 Playing",
                "m1 Uninitializing", "m1 Uninitialized", "m2 Playing", "m2 Finished",
            }, entered);
        }

        [Fact]
        public void CameraMovementOfTransitionPlaysBeforeDestinationStarts()
        {
            // The camera carries the MainCamera tag. The test reads the camera's x position as
            // each module starts.
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var json = JObject.Parse(Data.Episode);
            // Gives n1's second transition, the one to n2, a camera movement from x 0 to x 10 that
            // takes half a second, run before the destination initializes.
            json["nodes"][0]["transitions"][1]["strategy"] = JToken.Parse(Data.Json("{'preInitEffect':{'type':'cameraMovement','parameters':"
                + "{'startPosition':'0,0,0','endPosition':'10,0,0','startRotation':'0,0,0','endRotation':'0,90,0','duration':0.5}}}"));
            var client = NewClient(json.ToString());
            var started = new Dictionary<string, float>();
            client.Callbacks.OnStartModule += m => started[m.ID] = camera.transform.position.x;
            client.Playback.LoadAndPlayEpisodeAsync("ep1").Done();

            Engine.RunUntil(() => started.ContainsKey("m2"), 300);

            // m1 starts before any movement, at x 0.
            Assert.Equal(0f, started["m1"]);
            // When m2 starts the camera has reached, or nearly reached, the end position at x 10.
            Assert.InRange(started["m2"], 9f, 10f);
        }

        [Fact]
        public void MarkerWithEmptyTitleSurvivesSaveAndRestore()
        {
            var json = JObject.Parse(Data.Episode);
            // Empties the title of every marker in the initial game state.
            foreach (var marker in json["initialGameState"])
                marker["title"] = "";
            var client = new Client();
            var episode = client.EpisodeFactory.CreateEpisodeDeserializer(JsonUtils.ParseJsonSchema(Data.Schema)).CreateEpisode(json, client.Callbacks, null);
            var saves = client.SaveStates();

            // A hand-built save state with no component or asset states, so only the markers are
            // saved and restored.
            saves.SaveCurrentEpisodeState(new EpisodeSaveState
            {
                SavedEntityID = "ep1", CurrentNodeID = "n1", Markers = episode.GameState,
                CurrentComponentSaveStates = new ISaveStateItem[0], ActiveAssetSaveStates = new ISaveStateItem[0],
            }, "ep1");
            var restored = (EpisodeSaveState)saves.GetSaveStateForEpisode("ep1");

            // All five markers come back in their original order, even with empty titles.
            Assert.Equal(new[] { "door", "courage", "name", "brave", "look" }, restored.Markers.Select(m => m.ID));
        }

        /// <summary>
        /// Builds an archive that holds only the episode config and an empty package list. The GUID
        /// file name keeps several archives in one test apart, and the source folder is deleted
        /// once it has been zipped.
        /// </summary>
        private string Zip(string config)
        {
            string folder = TempFolder("zip");
            File.WriteAllText(Path.Combine(folder, "episode-config.json"), Data.Json(config));
            File.WriteAllText(Path.Combine(folder, "packages.json"), "[]");
            string zip = Path.Combine(DataFolder, Guid.NewGuid() + ".zip");
            ZipFile.CreateFromDirectory(folder, zip);
            Directory.Delete(folder, true);
            return zip;
        }

        private static Exception CacheError(Client client, string zip)
        {
            Exception error = null;
            // Returns whatever error has been caught by the time Done returns. The tests depend on
            // the rejection having happened by then.
            client.CacheWriter.CacheEpisodeAndAssetsAsync(zip).Catch(e => error = e).Done();
            return error;
        }

        [Fact]
        public void CacheWriterRefusesOtherFormatVersionAndIdLeavingEpisodesFolder()
        {
            var client = new Client();

            // Format version 3.0 is refused with InvalidEpisodeFormatVersionException.
            Assert.IsType<InvalidEpisodeFormatVersionException>(CacheError(client, Zip("{'formatVersion':'3.0','id':'ep3','assetPackagesPath':'packages.json'}")));
            // An ID with a parent-folder step is refused too. Any exception is accepted here.
            Assert.NotNull(CacheError(client, Zip("{'formatVersion':'2.2','id':'../outside','assetPackagesPath':'packages.json'}")));

            // No "outside" folder was made directly under the persistent data path, and neither
            // refused archive added an episode.
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "outside")));
            Assert.Empty(client.Episodes);
        }

        [Fact]
        public void EpisodeWhoseConfigSpellsFormatVersionTheOlderWayIsCachedAndLoaded()
        {
            // Written as version 2.1, with the config key renamed to the older "format-version"
            // spelling.
            string folder = Data.WriteEpisode(TempFolder("ep1"), "2.1");
            string config = Path.Combine(folder, "episode-config.json");
            File.WriteAllText(config, File.ReadAllText(config).Replace("formatVersion", "format-version"));
            string zip = Path.Combine(DataFolder, "ep1.zip");
            ZipFile.CreateFromDirectory(folder, zip);
            var client = new Client();
            IEpisode episode = null;

            // Caches the archive, then loads the episode by the ID in the metadata that caching
            // returned.
            client.CacheWriter.CacheEpisodeAndAssetsAsync(zip).Then(m => client.Source.LoadEpisodeAsync(m.ID)).Done(e => episode = e);
            Engine.RunUntil(() => episode != null, 100);

            Assert.Equal("ep1", episode.ID);
        }

        [Fact]
        public void CacheSourceListsOnlyCompatibleEpisodesAndRejectsOthers()
        {
            var client = NewClient();
            // Registered directly with format version 3.0, so it is in the client's list but
            // incompatible.
            client.Episodes.Add(new EpisodeMetadata("ep3", "Future", Timestamp.UtcNow, "3.0", "x", "file:///x"));
            IEnumerable<EpisodeMetadata> listed = null;
            var errors = new List<Exception>();

            client.Source.ListAllAvailableEpisodesAsync().Done(l => listed = l);
            client.Source.LoadEpisodeAsync("ep3").Catch(e => errors.Add(e)).Done();
            client.Source.LoadEpisodeAsync("unknown").Catch(e => errors.Add(e)).Done();
            // An empty episode ID is also rejected, through the playback path.
            client.Playback.LoadAndPlayEpisodeAsync("").Catch(e => errors.Add(e)).Done();

            Assert.Equal(new[] { "ep1" }, listed.Select(e => e.ID));
            // The three failures are the incompatible ep3, the unregistered ID, and the empty ID.
            // The listing leaves out ep3.
            Assert.Equal(3, errors.Count);
        }

        [Fact]
        public void CachedPackageIsKeptUntilPackageTimestampIsNewer()
        {
            string source = Data.WriteEpisode(TempFolder("ep1"));
            // The cached copy of the "pics" package, under the persistent data path's
            // AssetPackages folder.
            string cachedFile = Path.Combine(Application.persistentDataPath, "AssetPackages", "pics");
            // Zips the source folder, caches it with a new Client, waits for the metadata and
            // returns the cached package's contents.
            Func<string> cacheZip = () =>
            {
                string zip = Path.Combine(DataFolder, "ep1.zip");
                ZipFile.CreateFromDirectory(source, zip);
                EpisodeMetadata cached = null;
                new Client().CacheWriter.CacheEpisodeAndAssetsAsync(zip).Done(m => cached = m);
                Engine.RunUntil(() => cached != null, 100);
                return File.ReadAllText(cachedFile);
            };
            // The first caching copies pic.png's contents into the cache.
            Assert.Equal(File.ReadAllText(Path.Combine(source, "pic.png")), cacheZip());

            File.WriteAllText(Path.Combine(source, "pic.png"), "changed");
            // A changed pic.png alone doesn't replace the cached package, because its timestamp is
            // unchanged.
            Assert.NotEqual("changed", cacheZip());
            string packages = Path.Combine(source, "packages.json");
            // Moving the timestamps in packages.json from 2020 to 2021 makes the package newer
            // than the cached one, so the next caching replaces it.
            File.WriteAllText(packages, File.ReadAllText(packages).Replace("2020-", "2021-"));
            Assert.Equal("changed", cacheZip());
        }
    }
}
