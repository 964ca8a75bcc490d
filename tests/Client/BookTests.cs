/*
 * Builds a book from host JSON through the client's book and chapter deserializers and checks its
 * chapter order, numbers, states and premium tiers. The second test drives a hand-built book's
 * progress events into BookSaveStateController, then reads them back with a second controller and
 * a fresh book, which model the next start. Nothing is carried over in memory between the two
 * pairs, only what the first controller wrote. Request counts on the native host are the sync
 * points: each wait must reach its total before later assertions read saved state.
 */
using System;
using System.Linq;
using NativeApp;
using Newtonsoft.Json.Linq;
using PELRIMEX.Adapter;
using RSG;
using Xunit;
using ZALVITIX.Core;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.IO;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.IO;
using ZALVITIX.GraphicNovel.PELRIMEX;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks;
using UnityEngine;

namespace Tests.Client
{
    /// <summary>
    /// A book as the host sends it, read by the client's deserializers, and its progress kept by
    /// BookSaveStateController.
    /// </summary>
    public class BookTests : EngineTest
    {
        /// <summary>
        /// ch-1 and ch-3 have no "number", and ch-3 has no "episode", yet the test expects numbers
        /// 1, 2, 3 and ComingSoon for ch-3. Premium costs are strings here and are expected back as
        /// the ints 5 and 25. bookLoadingImage is the only asset with a URL, and it is the one
        /// loader the test checks.
        /// </summary>
        private const string BookJson = @"{
            ""id"": ""book-1"", ""story"": ""Rain"", ""number"": 1, ""episodeFormatVersion"": ""2.2"",
            ""totalPlannedChapters"": 3, ""isPromoted"": false, ""isDefault"": true, ""releaseCycle"": ""Weekly"",
            ""assets"": {""bookCover"": """", ""chapterCardImage"": """", ""bookLoadingImage"": ""http://cdn.example/loading.png"", ""bookPromotionBanner"": """"},
            ""premium"": {""tier-small"": {""name"": ""Small treat"", ""cost"": ""5"", ""currency"": ""VCDIA"", ""cost1"": ""25"", ""currency1"": ""VCKEY"", ""chargingPoint"": ""cp-small""}},
            ""chapters"": [
                {""id"": ""ch-1"", ""title"": ""One"", ""description"": ""Meeting"", ""version"": 1, ""episode"": ""http://cdn.example/ch-1.zip""},
                {""id"": ""ch-2"", ""number"": 2, ""title"": ""Two"", ""description"": ""Next day"", ""version"": 1, ""episode"": ""http://cdn.example/ch-2.zip""},
                {""id"": ""ch-3"", ""title"": ""Three"", ""description"": ""Soon"", ""version"": 1}]}";

        [Fact]
        public void BookFromTheHost_HasItsChaptersInOrder_AndItsPremiumTiersForTheChoices()
        {
            var sender = new RemoteApiRequestSender(new GameSparksServer());
            var cache = new RuntimeCacheController(new UrlResolverJsonDeserializer(sender));
            var factory = new PELRIMEXDownloaderFactory();
            // The chapter deserializer and the book deserializer share one request sender, the
            // runtime cache's reader and writer, and one downloader factory, so chapters are built
            // over the same cache as their book.
            var deserializer = new BookJsonDeserializer(
                new ChapterJsonDeserializer(sender, cache.DownloadableCacheReader, cache.DownloadableCacheWriter, factory),
                sender, cache.DownloadableCacheReader, cache.DownloadableCacheWriter, factory);

            var book = deserializer.FromJson(JToken.Parse(BookJson));

            Assert.Equal("Rain", book.Story);
            var chapters = book.Chapters.ToList();
            Assert.Equal(new[] { "ch-1", "ch-2", "ch-3" }, chapters.Select(c => c.ID));
            Assert.Equal(new[] { 1, 2, 3 }, chapters.Select(c => c.Number));
            // ch-3, the only chapter without an episode URL, is expected ComingSoon, and ch-2
            // Locked, which the next line ties to RequiresPurchase.
            Assert.Equal(new[] { Chapter.ChapterState.Purchased, Chapter.ChapterState.Locked, Chapter.ChapterState.ComingSoon }, chapters.Select(c => c.State));
            Assert.True(chapters[1].RequiresPurchase);
            Assert.IsType<PELRIMEXEpisodeDownloader>(chapters[0].EpisodeDownloader);
            // The book's releaseCycle is expected back on the chapter as its ReleaseTag.
            Assert.Equal("Weekly", chapters[0].ReleaseTag);
            Assert.IsType<PELRIMEXImageLoader>(book.BookLoadingImageLoader);

            // The choices of a chapter find their tiers through the chapter being played.
            var tier = new PELRIMEXPremiumOptionManager(null, () => chapters[0]).GetPremiumTier("tier-small");
            // The manager gets null as its first argument and finds the tier through the function
            // returning chapter 0, so the tier must be the one under the book JSON's "premium"
            // key.
            Assert.Equal(new object[] { "Small treat", 5, "VCDIA", 25, "VCKEY", "cp-small" },
                new object[] { tier.Name, tier.Cost, tier.Currency, tier.Cost1, tier.Currency1, tier.chargingPoint });
        }

        /// <summary>An episode already on the device.</summary>
        private class DownloadedEpisode : IEpisodeDownloader, ILoadedEpisodeResolver
        {
            /// <summary>
            /// Reports itself downloaded, and its listener setter drops whatever it is given.
            /// </summary>
            public bool IsDownloaded => true;
            public string DownloadedEpisodeID => "episode-1";
            public Action<IEpisode> EpisodeLoadedListener { set { } }

            public IPromise<string> DownloadEpisodeAsync()
            {
                // Resolves at once with DownloadedEpisodeID, which is the "episode-1" the second
                // test expects as the restored chapter's EpisodeID.
                return Promise<string>.Resolved(DownloadedEpisodeID);
            }
        }

        private static Book NewBook()
        {
            // Built without the deserializer, with the same id, number, story, format version and
            // release cycle as BookJson. Only ch-1 gets the extra false argument; after save and
            // restore, the test expects it Completed and ch-2 Unlocked.
            var book = new Book("book-1", 1, "Rain", "2.2", 2, false, true, "Weekly", null, null, null, null);
            book.AddChapter(new Chapter("ch-1", "One", "", new DownloadedEpisode(), book, 1, 1, false));
            book.AddChapter(new Chapter("ch-2", "Two", "", new DownloadedEpisode(), book, 1, 2));
            return book;
        }

        /// <summary>As ClientInstaller builds it, with the native app behind the platform.</summary>
        private static BookSaveStateController NewSaveStateController()
        {
            // One serializer per save-state type is registered before the writer is handed over.
            // Each call builds a new controller and writer, so a second call sees only what the
            // first stored.
            var writer = new JsonWriter();
            writer.SetSerializer(new BookSaveStateJsonSerializer(), typeof(BookSaveState));
            writer.SetSerializer(new ChapterSaveStateJsonSerializer(), typeof(ChapterSaveState));
            writer.SetSerializer(new BookSaveStateMetadataJsonSerializer(), typeof(BookSaveStateMetadata));
            writer.SetSerializer(new ChapterSaveStateMetadataJsonSerializer(), typeof(ChapterSaveStateMetadata));
            // Saves reach the native app through AndroidPlatformInterface, and the test counts
            // them as requests on NativeHost's server.
            return new BookSaveStateController(new PELRIMEXSaveStateController(null, new AndroidPlatformInterface()),
                new BookSaveStateJsonDeserializer(new ChapterSaveStateJsonDeserializer(null)),
                new BookSaveStateMetadataJsonDeserializer(new ChapterSaveStateMetadataJsonDeserializer()), writer);
        }

        [Fact]
        public void ProgressSaved_IsRestoredIntoTheBookAtTheNextStart_AndARestartKeepsPurchases()
        {
            // PlayerPrefs versioning and the attached native host must be in place before the
            // controller is made and any save is sent.
            VersionedPlayerPrefs.Init(1);
            var host = new NativeHost();
            host.Attach();
            var controller = NewSaveStateController();
            var book = NewBook();
            // As BookStoreController.PELRIMEXStartChapter subscribes them.
            book.ChapterProgressUpdated += (b, c) => controller.SaveCurrentChapterState(c.GetSaveState() as ChapterSaveState, c.ID, b.ID);
            // Chapter updates save that chapter's state under its book ID, and other book changes
            // save the book's own state, both through the same controller.
            book.NonChapterBookStateUpdated += b => controller.SaveNonChapterBookState(b.GetSaveState() as BookSaveState, b.ID);

            var chapter = book.Chapters.First();
            // The wait below expects exactly four native requests once this chapter has been
            // downloaded, played, given a premium purchase and completed.
            chapter.DownloadEpisodeAsync();
            chapter.Play(new DownloadedEpisode());
            book.MarkPremiumOptionPurchased("option-7");
            chapter.Complete();
            // Each update goes to the native app in turn.
            Assert.True(Engine.RunUntil(() => host.Server.Requests.Count == 4, 60));

            // A new controller and a new book: the only link to the first pair is what the native
            // side stored.
            var nextStart = NewSaveStateController();
            var restored = NewBook();
            Assert.True(nextStart.HasSaveStateForBook("book-1"));
            restored.RestoreFromSaveState(nextStart.GetSaveStateDetailForBook("book-1"));

            // Restoring is expected to bring back ch-1 as Completed, its episode ID, one
            // completion, the purchased option and a pinned book, and to leave ch-2 Unlocked.
            Assert.Equal(new[] { Chapter.ChapterState.Completed, Chapter.ChapterState.Unlocked }, restored.Chapters.Select(c => c.State));
            Assert.Equal("episode-1", restored.Chapters.First().EpisodeID);
            Assert.Equal(1, restored.GetChapterCompletionCount("ch-1"));
            Assert.True(restored.IsPremiumOptionAlreadyPurchased("option-7"));
            Assert.True(restored.IsPinned);

            // Restarting the book clears the chapters only, and later saves still reach the native app.
            nextStart.ResetSavedProgressForBook("book-1");
            // The reset detail keeps purchased options and completion counts but drops every
            // chapter state, so a restarted book stays paid for.
            var reset = nextStart.GetSaveStateDetailForBook("book-1");
            Assert.Empty(reset.ChapterSaveStates);
            Assert.Equal(new[] { "option-7" }, reset.PurchasedPremiumOptions);
            Assert.Equal(1, reset.ChapterCompletionCounts["ch-1"]);
            nextStart.SaveNonChapterBookState(restored.GetSaveState() as BookSaveState, "book-1");
            // A finished chapter queued behind that save holds back no save queued after it.
            nextStart.SaveFinishChapter("book-1", "ch-1");
            nextStart.SaveNonChapterBookState(restored.GetSaveState() as BookSaveState, "book-1");
            // Seven is the first four plus three more, and the assertion needs RunUntil to report
            // that total was reached.
            Assert.True(Engine.RunUntil(() => host.Server.Requests.Count == 7, 60));
            // Any exception the engine caught during the runs fails the test here.
            Assert.Empty(Engine.CaughtExceptions);
        }
    }
}
