/*
 * Checks DataController's wallet against an in-process admin backend. It covers store properties
 * chosen from the bundled and saved files by version, chapter starts and premium choices paid from
 * keys and diamonds, the first-finish bonus and timed key refills. Each test writes its store JSON
 * into a fresh StreamingAssets folder and gives the same JSON to the backend, so both sides price
 * events alike. The backend is installed as the static AdminBackendServer.Current in the
 * constructor and removed in Dispose, because that static is shared across tests.
 */
using System.IO;
using System.Linq;
using AdminServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks;

namespace Tests.Client
{
    /// <summary>
    /// Store properties, payments and key generation through DataController as the client makes it, on
    /// store files written by each test.
    /// </summary>
    public class StoreTests : EngineTest
    {
        private readonly string _streamingAssets;
        /// <summary>
        /// Holds the wallet and the events the store sends, which the tests read back directly and
        /// through BackendEvent.
        /// </summary>
        private readonly AdminBackendServer _backend = new AdminBackendServer();

        public StoreTests()
        {
            // The store files written below go into this temp folder, which Configure receives as
            // the streaming assets path.
            _streamingAssets = TempFolder("StreamingAssets");
            Engine.Configure(DataFolder, RepoPath("ZALVITIX/Resources"), _streamingAssets);
            AdminBackendServer.Current = _backend;
        }

        public override void Dispose()
        {
            AdminBackendServer.Current = null;
            base.Dispose();
        }

        /// <summary>
        /// Assembled by concatenation so each test sets only the numbers it needs. Starting a
        /// chapter costs 1 "VCKEY", a first finish adds 2 "VCDIA", and the "gold" tier costs 8
        /// "VCDIA"; the tests compare these with Keys and Diamonds.
        /// </summary>
        private static string StoreJson(int version, int signupKeys, int signupDiamonds = 0, int softCap = 3, double keySeconds = 60)
        {
            return "{\"metadata\":{\"version\":" + version + "}," +
                "\"Wallet\":{\"SignupKeys\":" + signupKeys + ",\"SignupDiamonds\":" + signupDiamonds +
                ",\"KeyGenerationTime\":" + keySeconds + ",\"KeySoftCap\":" + softCap + "}," +
                "\"Book\":{\"EventModifiers\":[" +
                "{\"name\":\"StartChapterCost\",\"amount\":1,\"modifier\":\"decrement\",\"currency\":\"VCKEY\"}," +
                "{\"name\":\"FinishChapterFirstTimeBonus\",\"amount\":2,\"modifier\":\"increment\",\"currency\":\"VCDIA\"}]}," +
                "\"Premium\":{\"gold\":{\"name\":\"Gold\",\"cost\":8,\"currency\":\"VCDIA\"}}}";
        }

        private void WriteBundled(string json)
        {
            File.WriteAllText(Path.Combine(_streamingAssets, StoreProperties.JsonFileName), json);
        }

        /// <summary>
        /// Uses the same file name as the bundled copy, but under persistentDataPath.
        /// </summary>
        private void WriteSaved(string json)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, StoreProperties.JsonFileName), json);
        }

        [Fact]
        public void StorePropertiesTakeTheNewerOfBundledAndSavedFile()
        {
            WriteBundled(StoreJson(version: 2, signupKeys: 4));
            WriteSaved(StoreJson(version: 3, signupKeys: 7));
            // Saved version 3 is newer than bundled version 2, so its 7 signup keys are used.
            Assert.Equal(7, new StoreProperties().InitialKeys);

            WriteSaved(StoreJson(version: 1, signupKeys: 9));
            var properties = new StoreProperties();
            // Now the saved file is older (1 < 2), so the bundled 4 keys win over the saved 9.
            Assert.Equal(4, properties.InitialKeys);
            Assert.Equal(8, properties.GetPremiumTier("gold").Cost);
        }

        /// <summary>As ClientInstaller makes it, with the admin backend serving the same store file.</summary>
        private DataController StartStore(string storeJson)
        {
            WriteBundled(storeJson);
            _backend.StoreProperties = JObject.Parse(storeJson);
            var server = new GameSparksServer();
            // The last argument takes a number of seconds and ignores it.
            return new DataController(server, new RemoteApiRequestSender(server), seconds => { });
        }

        private static Chapter SecondChapter()
        {
            var book = new Book("book", 1, "Story", "2.2", 2, false, false, "live", null, null, null, null);
            // Chapter number 2 with a null episode downloader; the backend events are checked for
            // its ID "chapter-2".
            return new Chapter("chapter-2", "Two", "", null, book, 0, 2);
        }

        private JObject BackendEvent(string key)
        {
            // Last throws when the backend never recorded the key, so a missing event fails the
            // test at this point.
            return _backend.Events.Last(e => e.Key == key).Value;
        }

        [Fact]
        public void StorePaysAChapterAndAPremiumChoiceOnlyWhileTheBalanceAllows_InStepWithTheBackend()
        {
            // Signup gives 1 key and 10 diamonds, with the key soft cap at 1 and the default
            // 60-second key time.
            var storeJson = StoreJson(version: 1, signupKeys: 1, signupDiamonds: 10, softCap: 1);
            var store = StartStore(storeJson);
            var chapter = SecondChapter();
            var premium = new TextOption("option", new Trigger("trigger", false, null, null), () => "Take it", () => "", () => store.GetPremiumTier("gold"));
            int started = 0, topUps = 0;
            store.TopUpKeysRequested += request => topUps++;

            store.TryStartChapter(chapter, () => started++);
            // The first start spends the only key; the second finds 0, runs no callback and raises
            // TopUpKeysRequested once.
            store.TryStartChapter(chapter, () => started++);
            Assert.Equal(1, started);
            Assert.Equal(1, topUps);
            Assert.Equal(0, store.Keys);

            Assert.True(store.IsTierAvailable(premium.PremiumTier));
            // 10 diamonds cover the 8-diamond gold tier, leaving 10 - 8 = 2, which no longer
            // covers it, so the second selection takes nothing.
            store.OnOptionSelected(chapter, premium);
            Assert.False(store.IsTierAvailable(premium.PremiumTier));
            store.OnOptionSelected(chapter, premium);
            Assert.Equal(2, store.Diamonds);

            store.ApplyFinishChapterFirstTimeBonus(chapter);
            // The bonus adds 2 diamonds (2 + 2 = 4); one engine second passes before the backend
            // wallet and events are checked.
            Engine.RunFor(1);
            Assert.Equal(new[] { 0, 4 }, new[] { store.Keys, store.Diamonds });
            Assert.Equal(new[] { 0, 4 }, new[] { _backend.Wallet["VCKEY"], _backend.Wallet["VCDIA"] });
            Assert.Equal("chapter-2", (string)BackendEvent("CHAPTER_Start")["chapterId"]);
            Assert.Equal("chapter-2", (string)BackendEvent("CHAPTER_Finish")["chapterId"]);

            // The balance is kept: the store made at the next start does not get the signup amounts.
            var nextStart = StartStore(storeJson);
            Assert.Equal(new[] { 0, 4 }, new[] { nextStart.Keys, nextStart.Diamonds });
        }

        [Fact]
        public void KeySpentBelowTheSoftCap_IsRefilledOnTheTimer_ThroughTheBackend()
        {
            // Soft cap 2 with 2 signup keys, so no refill runs until a key is spent; each key
            // takes 5 seconds.
            var store = StartStore(StoreJson(version: 1, signupKeys: 2, softCap: 2, keySeconds: 5));
            Assert.False(store.IsGeneratingKeys);

            store.TryStartChapter(SecondChapter(), () => { });
            // Four of the five seconds have passed: the store still has 1 key and a refill under
            // way.
            Engine.RunFor(4);
            Assert.Equal(1, store.Keys);
            Assert.True(store.IsGeneratingKeys);
            // Six seconds in total passes the five, so one key is added both locally and on the
            // backend.
            Engine.RunFor(2);
            Assert.Equal(2, store.Keys);
            Assert.Equal(2, _backend.Wallet["VCKEY"]);
            Assert.Equal(1, (int)BackendEvent("WALLET_GenerateKeys")["amount"]);
            // Back at the cap, more time adds nothing and generation stops.
            Engine.RunFor(12);
            Assert.Equal(2, store.Keys);
            Assert.False(store.IsGeneratingKeys);
        }
    }
}
