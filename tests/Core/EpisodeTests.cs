/*
 * Tests of the gamebook engine's episode path, run against the one episode that Data writes:
 * reading the package from a folder, turning its JSON into an object graph, playing from the
 * initial node to the end, applying trigger feedback to markers, saving and resuming, reading
 * localized texts, and reading an adventure map with a layout override. NewClient writes the
 * episode folder once per test instance and registers it as ep1 on a fresh Client. Play hooks its
 * recorders before playback starts, so the list shows module starts and playback start and finish
 * in the order they happen. Each test then pumps the engine with Engine.RunUntil until an expected
 * event shows up, and checks state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core;
using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Utils;
using Attribute = ZALVITIX.Core.Attribute;

namespace Tests.Core
{
    /// <summary>Jobs 1-6 and 8 of the gamebook engine, on the episode of <see cref="Data"/>.</summary>
    public class EpisodeTests : EngineTest
    {
        /// <summary>
        /// Set by the first NewClient call and reused by later ones, so a test that rewrites
        /// episode.json in this folder changes what the next NewClient plays.
        /// </summary>
        private string _folder;

        private Client NewClient()
        {
            // Writes the episode only on the first call, because _folder is null only until then.
            _folder = _folder ?? Data.WriteEpisode(TempFolder("ep1"));
            var client = new Client();
            // Adds ep1's metadata only when the client's episode list doesn't already hold that
            // ID, so ep1 is never registered twice.
            if (!client.Episodes.Contains("ep1"))
                client.Episodes.Add(new EpisodeMetadata("ep1", "Pilot", Timestamp.UtcNow, "2.2", _folder, UrlUtils.GetFileUrl(_folder)));
            return client;
        }

        /// <summary>Loads and plays ep1, recording the controller's events and each module started.</summary>
        private List<string> Play(Client client, EpisodeSaveState saveState = null)
        {
            // The three handlers are attached before LoadAndPlayEpisodeAsync, so the first module
            // start is recorded too. In a normal run the list reads "m1", "started", "m2",
            // "finished".
            var events = new List<string>();
            client.Playback.EpisodePlaybackStarted += e => events.Add("started");
            client.Playback.EpisodePlaybackFinished += e => events.Add("finished");
            client.Callbacks.OnStartModule += m => events.Add(m.ID);
            // Done only ends the promise chain. Playback moves on only while the caller pumps the
            // engine.
            client.Playback.LoadAndPlayEpisodeAsync("ep1", saveState).Done();
            return events;
        }

        /// <summary>
        /// Casts the game-state entry to IMarker&lt;T&gt;. A T that doesn't match the marker's type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        private static T Marker<T>(IEpisode episode, string id)
        {
            return ((IMarker<T>)episode.GameState.Get(id)).Value;
        }

        [Fact]
        public void ReadsEpisodePackageFromFolder()
        {
            var client = NewClient();
            // The reader must be pointed at the package URL before any Read call.
            client.Reader.InitWithUrl(UrlUtils.GetFileUrl(_folder));

            var episode = client.Reader.ReadEpisode();
            // Assert.Single fails unless the package holds exactly one asset package, and the line
            // below likewise needs exactly one asset.
            var package = Assert.Single(client.Reader.ReadAssetPackages());
            var asset = Assert.Single(client.Reader.ReadAssets());

            Assert.Equal(new[] { "ep1", "Pilot", "en" }, new[] { episode.ID, episode.Title, episode.Language });
            Assert.Equal(new[] { "n1", "n2" }, episode.Nodes.Select(n => n.ID));
            Assert.Equal("pics", Assert.IsType<RawImageAssetPackage>(package).ID);
            Assert.Equal("pic", Assert.IsType<ImageAssetRepresentation>(asset).AssetID);
        }

        [Fact]
        public void RefusesPackageOfAnotherMajorFormatVersion()
        {
            var client = NewClient();
            // The episode is written with format version 1.9, whose major number differs from the
            // 2.x that the reader accepts.
            client.Reader.InitWithUrl(UrlUtils.GetFileUrl(Data.WriteEpisode(TempFolder("old"), "1.9")));

            Assert.Throws<InvalidEpisodeFormatVersionException>(() => client.Reader.ReadEpisode());
            // Asset packages are refused on the same version check as the episode.
            Assert.Throws<InvalidEpisodeFormatVersionException>(() => client.Reader.ReadAssetPackages());
        }

        [Fact]
        public void TurnsEpisodeJsonIntoObjectGraphAndRefusesInvalidOne()
        {
            IEpisode episode = null;
            // The lambda captures the local episode variable, which is still null here. Any later
            // call to the provider sees the episode assigned below.
            var factory = new EpisodeFactory(new EpisodeDeserializerDependenciesProvider(() => episode), new GamebookCallbacks(), new AssetManager());
            var deserializer = factory.CreateEpisodeDeserializer(JsonUtils.ParseJsonSchema(Data.Schema));

            episode = deserializer.CreateEpisode(JToken.Parse(Data.Episode), new GamebookCallbacks(), null);
            // The assertions below follow references such as DestinationNode and start.Module, so
            // dependencies are resolved before they run.
            episode.ResolveDependencies();

            var start = episode.Nodes.Get("n1");
            Assert.Equal(new[] { "n1", "n2" }, start.Transitions.Select(t => t.DestinationNode.ID));
            Assert.Equal(new[] { "stage", "fork" }, start.Module.Components.Select(c => c.ID));
            Assert.Equal(new[] { "toStart", "toEnd" }, start.Module.Triggers.Select(t => t.ID));
            Assert.Equal(10, Assert.IsType<Attribute>(episode.GameState.Get("courage")).MaxValue);
            Assert.Equal(new[] { "pic" }, episode.Stagings.Single().RequiredAssetIDs);

            var invalid = JObject.Parse(Data.Episode);
            invalid.Remove("initialNodeId");
            // Without initialNodeId the JSON fails the schema, and CreateEpisode throws
            // ArgumentException instead of building an episode.
            Assert.Throws<ArgumentException>(() => deserializer.CreateEpisode(invalid, new GamebookCallbacks(), null));
        }

        [Fact]
        public void PlaysFromInitialNodeThroughTransitionToEnd()
        {
            var client = NewClient();
            var events = Play(client);

            float endStarted = 0;
            // This handler is attached after playback has started, and it overwrites endStarted on
            // each module start. Its last value is the time m2, the end module, started.
            client.Callbacks.OnStartModule += m => endStarted = Time.time;

            Assert.True(Engine.RunUntil(() => events.Contains("finished"), 300));
            // m1 starts before EpisodePlaybackStarted is raised, and playback finishes only after
            // m2 starts.
            Assert.Equal(new[] { "m1", "started", "m2", "finished" }, events);
            // The end node's clock runs its second before its end trigger fires.
            Assert.InRange(Time.time - endStarted, 1f, 1.1f);
            var episode = client.Playback.CurrentEpisode;
            Assert.Equal("n2", episode.CurrentNode.ID);
            // The left node's module has gone through its whole life and is back at Uninitialized.
            // The current end module stays at Finished.
            Assert.Equal(ModuleStateType.Uninitialized, episode.Nodes.Get("n1").Module.StateType);
            Assert.Equal(ModuleStateType.Finished, episode.CurrentModule.StateType);
            IAssetInstance staged = null;
            client.Staging.GetInstanceAsync("pic").Done(i => staged = i);
            // The staged pic asset's texture is 4 pixels wide.
            Assert.Equal(4, ((IImageAssetInstance)staged).Sprite.texture.width);
            // Any exception the engine caught during the run fails the test.
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void TriggerConditionDecidesAndFeedbackChangesMarkers()
        {
            var client = NewClient();
            var applied = new List<string>();
            // Appends " unchanged" when a feedback leaves its marker's value as it was. The
            // expected list has no suffixes, so all three feedbacks change their markers.
            client.Callbacks.OnApplyFeedback += f => applied.Add(f.Marker.ID + (f.DidChangeValue ? "" : " unchanged"));
            var events = Play(client);
            // Runs only until m2 starts, since the feedback is applied on the way from n1 to n2.
            Engine.RunUntil(() => events.Contains("m2"), 100);

            var episode = client.Playback.CurrentEpisode;
            // "toStart" needs the door shut and Courage above 8 and is passed over; "toEnd" (door
            // shut) fires its feedback group.
            Assert.Equal("n2", episode.CurrentNode.ID);
            // RuleTests shows courage at 5 when m1 starts, so toEnd's feedback raises it from 5 to
            // 10.
            Assert.Equal(10, Marker<int>(episode, "courage"));
            Assert.True(Marker<bool>(episode, "door"));
            Assert.Equal("Ada", Marker<string>(episode, "name"));
            Assert.Equal(new[] { "courage", "door", "name" }, applied);

            // Groups pass over an ID that the episode lacks and decide on the rest.
            File.WriteAllText(Path.Combine(_folder, "episode.json"), Data.Episode
                .Replace("[\"shut\",\"bold\"]", "[\"gone\",\"shut\",\"bold\"]").Replace("[\"more\",", "[\"gone\",\"more\","));
            client = NewClient();
            events = Play(client);
            Engine.RunUntil(() => events.Contains("m2"), 100);
            Assert.Equal("n2", client.Playback.CurrentEpisode.CurrentNode.ID);
            // The name feedback still lands, so the unknown ID neither stops the transition nor
            // its feedback.
            Assert.Equal("Ada", Marker<string>(client.Playback.CurrentEpisode, "name"));
        }

        [Fact]
        public void SavesStateAsJsonAndResumesAtSavedNode()
        {
            var client = NewClient();
            var events = Play(client);
            Engine.RunUntil(() => events.Contains("m2"), 100);
            // The state is saved under ep1 before StopAndUnload, so the second client can read it
            // back from the store.
            var saves = client.SaveStates();
            saves.SaveCurrentEpisodeState(client.Playback.CurrentEpisode.GetSaveState(), "ep1");
            client.Playback.StopAndUnload();

            var resumed = NewClient();
            // The store returns the saved state as an interface, and playback takes the concrete
            // EpisodeSaveState.
            var saved = (EpisodeSaveState)resumed.SaveStates().GetSaveStateForEpisode("ep1");
            events = Play(resumed, saved);
            Engine.RunUntil(() => events.Contains("finished"), 100);

            // The resumed run starts at m2, the saved node's module, and m1 never runs.
            Assert.Equal(new[] { "m2", "started", "finished" }, events);
            var episode = resumed.Playback.CurrentEpisode;
            Assert.Equal(new object[] { 10, true, "Ada" }, new object[] { Marker<int>(episode, "courage"), Marker<bool>(episode, "door"), Marker<string>(episode, "name") });
        }

        [Fact]
        public void ReadsLocalizedTextsFromXliffOfSelectedLanguage()
        {
            var client = NewClient();
            client.Reader.InitWithUrl(UrlUtils.GetFileUrl(_folder));
            // This one text source is used before and after the language change. Lookups follow
            // the client's current language instead of the language that was active when the
            // source was read.
            var texts = client.Reader.ReadEpisode().LocalizedTextSource;

            Assert.Equal("Hello", texts.GetLocalizedText("greeting"));
            client.Languages.RequestChangeLanguage("de");
            Assert.Equal("Hallo", texts.GetLocalizedText("greeting"));
            // A key with no translation in the selected language gives an empty string and no
            // exception.
            Assert.Equal("", texts.GetLocalizedText("untranslated"));
        }

        [Fact]
        public void ReadsAdventureMapWithLayoutOverride()
        {
            var json = JObject.Parse(Data.Episode);
            // The map itself is a 1 by 2 grid with goal at (1,0). Its start node unlocks no
            // achievements, and goal unlocks brave.
            json["adventureMap"] = JToken.Parse(Data.Json(@"{'initialAdventureMapNodeId':'start','dimensions':{'rows':1,'columns':2},
 'adventureMapNodes':[
  {'id':'start','titleContentId':'t1','iconId':'i1','position':{'x':0,'y':0},'checkpointPelrimex':['n1'],'nodePelrimex':['n1'],'achievementMarkerPelrimex':[]},
  {'id':'goal','titleContentId':'t2','iconId':'i2','position':{'x':1,'y':0},'isEnd':true,'checkpointPelrimex':['n2'],'nodePelrimex':['n2'],'achievementMarkerPelrimex':['brave']}],
 'adventureMapEdges':[{'id':'road','originNodeId':'start','destinationNodeId':'goal','path':[{'x':0,'y':0},{'x':1,'y':0}]}]}"));
            // The layout sets a 3 by 4 grid, moves goal to (2,2) and has no edge layouts.
            var layout = new AdventureMapLayoutDataJsonDeserializer().FromJson(JToken.Parse(Data.Json(
                "{'dimensions':{'rows':3,'columns':4},'adventureMapNodeLayout':[{'id':'goal','position':{'x':2,'y':2}}],'adventureMapEdgeLayout':[]}")));
            var client = new Client();
            var deserializer = (EpisodeJsonDeserializer)client.EpisodeFactory.CreateEpisodeDeserializer(JsonUtils.ParseJsonSchema(Data.Schema));
            // The map deserializer is replaced before CreateEpisode, so the layout is applied
            // while the map is read.
            deserializer.AdventureMapDeserializer = new AdventureMapDataJsonDeserializer(layout);

            var map = deserializer.CreateEpisode(json, client.Callbacks, null).AdventureMapData;

            // The dimensions come from the layout (3 rows, 4 columns), not from the map's own 1 by
            // 2.
            Assert.Equal(new object[] { "start", 3, 4 }, new object[] { map.InitialAdventureMapNodeID, map.NRows, map.NColumns });
            var start = map.Nodes.First();
            var goal = map.Nodes.Last();
            Assert.True(start.IsStart && goal.IsEnd && !goal.IsStart);
            // goal's position is the one from the layout, not its own (1,0).
            Assert.Equal(new Vector2(2, 2), goal.Position);
            Assert.Equal("brave", Assert.Single(goal.GetUnlockedAchievements()).ID);
            // With no edge layout, the road keeps its own two-point path.
            Assert.Equal(2, Assert.Single(map.Edges).Path.Count());
        }
    }
}
