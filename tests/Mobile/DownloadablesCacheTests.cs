/*
 * Checks that an image cached by a DownloadableCacheWriter is written to the JSON registry file
 * under the persistent data path. It then checks that a CompositeDownloadableCacheReader built
 * afterwards, as a later launch would build it, finds that image. The composite joins a reader
 * over a bundled in-memory JSON registry with a reader over the same file. Both registries list
 * cover42, and the test expects the persisted entry to be returned. The entry banner resolves only
 * from the bundle, against the bundle's own root.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using ZALVITIX.Mobile.GameSparks;

namespace Tests.Mobile
{
    public class DownloadablesCacheTests : EngineTest
    {
        [Fact]
        public void CachedImage_IsWrittenToTheRegistryFile_AndFoundByTheCompositeReaderOfALaterLaunch()
        {
            var root = Application.persistentDataPath;
            var registryPath = Path.Combine(root, "gamesparks-downloadables.json");
            var settings = new DownloadableCacheWriter.Settings { AbsoluteRootPath = root, DownloadablesDirectoryName = "Downloadables", ImageDirectoryName = "Images" };
            // The writer and the later persistent reader open the registry path through separate
            // containers, so cover42 can be found only if CacheImage wrote its entry to disk.
            var writer = new DownloadableCacheWriter(settings,
                new JsonFileBaseContainer<IDownloadableMetadata>(registryPath, new DownloadableJsonDeserializer(root), new DownloadableJsonSerializer()), null);

            writer.CacheImage(new byte[] { 1, 2, 3 }, "cover42");

            var episodes = new EpisodeCacheReader(new BaseContainer<EpisodeMetadata>());
            var persistent = new DownloadableCacheReader(
                new JsonFileBaseContainer<IDownloadableMetadata>(registryPath, new DownloadableJsonDeserializer(root), new DownloadableJsonSerializer()), episodes);
            // The bundled registry also lists cover42, pointing at Images/old. The assertions
            // below expect the persisted copy under Downloadables/Images instead.
            var bundled = new DownloadableCacheReader(new JsonBaseContainer<IDownloadableMetadata>(
                "[{\"type\":\"image\",\"id\":\"banner\",\"path\":\"Images/banner\"},{\"type\":\"image\",\"id\":\"cover42\",\"path\":\"Images/old\"}]",
                new DownloadableJsonDeserializer("/bundle"), new DownloadableJsonSerializer()), episodes);
            var reader = new CompositeDownloadableCacheReader(bundled, persistent);

            var cover = reader.GetCachedImage("cover42");
            Assert.Equal(Path.Combine("Downloadables", "Images", "cover42"), cover.RelativePath);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(cover.AbsolutePath));
            Assert.Equal(Path.Combine("/bundle", "Images/banner"), reader.GetCachedImage("banner").AbsolutePath);
            // cover42 is an image, and the episode reader wraps an empty container, so it is not
            // reported as an episode downloadable.
            Assert.False(reader.HasCachedEpisodeDownloadable("cover42"));
            // The listing is expected to hold each ID once, although cover42 appears in both
            // registries.
            Assert.Equal(new[] { "banner", "cover42" }, reader.GetAllDownloadables().Select(d => d.ID).OrderBy(id => id));
        }
    }
}
