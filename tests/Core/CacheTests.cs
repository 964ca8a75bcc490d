/*
 * Caches an episode zip built by Data.WriteEpisode through one Client. A second Client over the
 * same persistent data must then list the episode, load it and decode its image. The other test
 * registers the cache writer and staging with a LoadingProgressManager and checks that reported
 * progress climbs from 0 to 1 without going back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;

namespace Tests.Core
{
    /// <summary>Jobs 7 and 9: an episode zip put into the cache, listed and loaded back; loading progress.</summary>
    public class CacheTests : EngineTest
    {
        /// <summary>
        /// Each call writes a fresh episode folder under the test data and zips it next to it as
        /// name.zip.
        /// </summary>
        private string Zip(string name = "ep1", string formatVersion = "2.2")
        {
            string zip = Path.Combine(DataFolder, name + ".zip");
            ZipFile.CreateFromDirectory(Data.WriteEpisode(TempFolder(name), formatVersion), zip);
            return zip;
        }

        private static EpisodeMetadata Cache(Client client, string zip)
        {
            EpisodeMetadata cached = null;
            client.CacheWriter.CacheEpisodeAndAssetsAsync(zip).Done(m => cached = m);
            // Waits up to the limit of 100; if caching never finishes, the result stays null.
            Engine.RunUntil(() => cached != null, 100);
            return cached;
        }

        [Fact]
        public void CachesEpisodeZipThenListsAndLoadsItBack()
        {
            string zip = Zip();
            var cached = Cache(new Client(), zip);
            // Caching is expected to remove the zip, and the source folder is deleted too, so
            // everything after this can come only from the cache.
            Assert.False(File.Exists(zip));
            Directory.Delete(Path.Combine(DataFolder, "ep1"), true);

            // The new Client shares nothing in memory with the first and must find the episode
            // through the files under persistentDataPath.
            var client = new Client();
            IEnumerable<EpisodeMetadata> listed = null;
            IEpisode episode = null;
            IAssetInstance image = null;
            client.Source.ListAllAvailableEpisodesAsync().Done(l => listed = l);
            client.Source.LoadEpisodeAsync("ep1").Done(e => episode = e);
            client.Assets.GetInstanceAsync("pic").Done(i => image = i);
            Engine.RunUntil(() => image != null, 100);

            Assert.Equal(new[] { "ep1" }, listed.Select(m => m.ID));
            Assert.Equal(new[] { cached.URL, "2.2" }, new[] { listed.Single().URL, listed.Single().FormatVersion });
            Assert.Equal("Pilot", episode.Title);
            // The width must be 4, as in the image Data writes into the package.
            Assert.Equal(4, ((IImageAssetInstance)image).Sprite.texture.width);
        }

        [Fact]
        public void LoadingProgressAddsUpWeightedLoaders()
        {
            var client = new Client();
            var progress = new LoadingProgressManager();
            progress.RegisterLoader(client.CacheWriter);
            progress.RegisterLoader(client.Staging);
            var reported = new List<float>();
            progress.ProgressUpdated += p => reported.Add(p);

            Cache(client, Zip());
            // The cache writer (weight 3) is done while the staging (weight 1, always counted) has not begun.
            Assert.Equal(0.75f, reported.Last());
            client.Playback.LoadAndPlayEpisodeAsync("ep1").Done();
            Engine.RunUntil(() => reported.Last() == 1f, 100);

            Assert.Equal(0f, reported.First());
            Assert.Equal(1f, reported.Last());
            // Reports must never go down between one update and the next.
            Assert.Equal(reported.OrderBy(p => p), reported);
        }
    }
}
