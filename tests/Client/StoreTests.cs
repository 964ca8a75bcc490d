using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Data.CurrencyGeneration;
using ZALVITIX.Mobile.Data.PersistRecords;

namespace Tests.Client
{
    /// <summary>
    /// Store properties, wallet payments and key generation, on store files written by each test.
    /// </summary>
    public class StoreTests : EngineTest
    {
        private readonly string _streamingAssets;

        public StoreTests()
        {
            _streamingAssets = TempFolder("StreamingAssets");
            Engine.Configure(DataFolder, RepoPath("002_ZALVITIX/Resources"), _streamingAssets);
        }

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

        private void WriteSaved(string json)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, StoreProperties.JsonFileName), json);
        }

        [Fact]
        public void StorePropertiesTakeTheNewerOfBundledAndSavedFile()
        {
            WriteBundled(StoreJson(version: 2, signupKeys: 4));
            WriteSaved(StoreJson(version: 3, signupKeys: 7));
            Assert.Equal(7, new StoreProperties().InitialKeys);

            WriteSaved(StoreJson(version: 1, signupKeys: 9));
            var properties = new StoreProperties();
            Assert.Equal(4, properties.InitialKeys);
            Assert.Equal(8, properties.GetPremiumTier("gold").Cost);
        }

        [Fact]
        public void WalletPaysAChapterAndAPremiumTierOnlyWhileTheBalanceAllows()
        {
            WriteBundled(StoreJson(version: 1, signupKeys: 1, signupDiamonds: 10));
            var properties = new StoreProperties();
            var store = new LocalStore(new Wallet(properties), properties);
            var storeEvents = new LocalStoreEventController(store);
            var book = new Book("book", 1, "Story", "2.2", 2, false, false, "live", null, null, null, null);
            var chapter = new Chapter("chapter-2", "Two", "", null, book, 0, 2);
            var premium = new TextOption("option", new Trigger("trigger", false, null, null), () => "Take it", () => "", () => properties.GetPremiumTier("gold"));
            MutationObject mutation;

            Assert.True(storeEvents.TryPurchaseChapter(chapter, store.Wallet, out mutation));
            Assert.Equal(0, store.Wallet.Keys);
            Assert.False(storeEvents.TryPurchaseChapter(chapter, store.Wallet, out mutation));
            Assert.Null(mutation);
            Assert.Equal(0, store.Wallet.Keys);

            Assert.True(store.Wallet.IsTierAvailable(premium.PremiumTier));
            Assert.True(storeEvents.TrySelectChoiceOption(chapter, premium, store.Wallet, out mutation));
            Assert.Equal(2, store.Wallet.Diamonds);
            Assert.False(store.Wallet.IsTierAvailable(premium.PremiumTier));
            Assert.False(storeEvents.TrySelectChoiceOption(chapter, premium, store.Wallet, out mutation));
            Assert.Equal(2, store.Wallet.Diamonds);

            storeEvents.ApplyFinishChapterFirstTimeBonus(chapter, store.Wallet, out mutation);
            Assert.Equal(4, store.Wallet.Diamonds);

            // The balance is kept: a wallet made at the next start does not get the signup amounts.
            var nextStart = new Wallet(properties);
            Assert.Equal(0, nextStart.Keys);
            Assert.Equal(4, nextStart.Diamonds);
        }

        private KeyGenerator StartKeyGenerator(LocalStore store)
        {
            return new KeyGenerator(store.Wallet, store.Properties, new LocalOnlyRemoteServerConnector(false),
                new LocalStoreEventController(store), seconds => { });
        }

        [Fact]
        public void KeysRefillOnTheTimerUpToTheSoftCap()
        {
            WriteBundled(StoreJson(version: 1, signupKeys: 0, softCap: 2, keySeconds: 5));
            var properties = new StoreProperties();
            var store = new LocalStore(new Wallet(properties), properties);
            var generator = StartKeyGenerator(store);

            Engine.RunFor(4);
            Assert.Equal(0, store.Wallet.Keys);
            Engine.RunFor(2);
            Assert.Equal(1, store.Wallet.Keys);
            Engine.RunFor(6);
            Assert.Equal(2, store.Wallet.Keys);
            Assert.False(generator.IsGeneratingCurrency);
            Engine.RunFor(12);
            Assert.Equal(2, store.Wallet.Keys);
        }

        [Fact]
        public void KeysOwedForTimeAwayArePaidAtStartWithoutPassingTheSoftCap()
        {
            WriteBundled(StoreJson(version: 1, signupKeys: 1, softCap: 3, keySeconds: 60));
            var properties = new StoreProperties();
            var store = new LocalStore(new Wallet(properties), properties);
            var tenIntervalsAgo = UtcConvert.DateTimeToMilliseconds(DateTime.UtcNow.AddMinutes(-10));
            PlayerPrefs.SetString(KeyGenerationConstants.LivePlayerPrefsKeys.StartTime, "{\"Value\":" + tenIntervalsAgo + ",\"ServerTimestamp\":0}");

            StartKeyGenerator(store);

            Assert.Equal(3, store.Wallet.Keys);
        }
    }
}
