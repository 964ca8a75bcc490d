/*
 * Drives PELRIMEXSaveStateController and AndroidPlatformInterface against a NativeHost attached in
 * the constructor. The host's Server records each request by route and holds currency balances.
 * Await subscribes to a promise, pumps the engine until it settles, returns the value and hands
 * any rejection back through its out parameter. Dispose fails the test if the engine caught an
 * exception at any point. The tests cover a book save followed by a chapter save stamped with the
 * book's timestamp, and a paid option that is refused and then allowed once the balance covers it.
 * They also cover two calls that expect no answer.
 */
using System;
using NativeApp;
using Newtonsoft.Json.Linq;
using PELRIMEX.Adapter;
using UnityEngine;
using Xunit;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.PELRIMEX;
using ZALVITIX.GraphicNovel.SaveState;

namespace Tests.Mobile
{
    /// <summary>
    /// The PELRIMEX platform bridge: AndroidPlatformInterface sends routes to the native app, which
    /// answers through UnitySendMessage on a later frame.
    /// </summary>
    public class PlatformBridgeTests : EngineTest
    {
        private readonly NativeHost _host = new NativeHost();

        public PlatformBridgeTests()
        {
            _host.Attach();
        }

        public override void Dispose()
        {
            Assert.Empty(Engine.CaughtExceptions);
            base.Dispose();
        }

        /// <summary>
        /// Both callbacks set settled, so a rejection ends the wait just as a resolution does. The
        /// limit passed to RunUntil makes a promise that never settles fail the assertion instead
        /// of hanging.
        /// </summary>
        private static T Await<T>(RSG.IPromise<T> promise, out Exception error)
        {
            var result = default(T);
            Exception rejected = null;
            bool settled = false;
            promise.Then(value => { result = value; settled = true; }, ex => { rejected = ex; settled = true; });
            Assert.True(Engine.RunUntil(() => settled, 10));
            error = rejected;
            return result;
        }

        [Fact]
        public void SaveStateController_SavesBookAndChapterThroughTheNativeApp_AndReadsThemBack()
        {
            var controller = new PELRIMEXSaveStateController(null, new AndroidPlatformInterface());
            Exception error;

            var saved = Await(controller.SaveBookStateAsync("{\"savedEntityId\":\"b1\",\"currentChapterNumber\":2,\"purchasedPremiumOptions\":[\"o1\"]}", "b1"), out error);
            Assert.Null(error);
            // The timestamp comes from the native side's reply to the book save. It is handed back
            // to the chapter save through Timestamp.FromEpochMs.
            var timestamp = JToken.Parse(saved.JsonString).Value<long>("timestamp");
            Assert.True(timestamp > 0);
            Await(controller.SaveChapterStateAsync("{\"savedEntityId\":\"c1\",\"currentState\":\"Playing\"}", "c1", "b1", Timestamp.FromEpochMs(timestamp)), out error);
            Assert.Null(error);

            var read = Await(controller.GetBookSaveStateAsync("b1"), out error);
            var bookState = JToken.Parse(read.JsonString)["bookState"];
            Assert.Equal(2, (int)bookState["currentChapterNumber"]);
            Assert.Equal("o1", (string)bookState["purchasedPremiumOptions"][0]);
            // Reading the book back is expected to place the chapter state under chapters, keyed
            // by the chapter's saved entity ID c1.
            Assert.Equal("Playing", (string)bookState["chapters"]["c1"]["currentState"]);
            // The first recorded route is the book save, so nothing reached the native app before
            // it.
            Assert.Equal("play/save-game-states", _host.Server.Requests[0].Key);
        }

        [Fact]
        public void Purchase_IsRejectedWhileUnpaid_AndResolvedOnceTheBalanceCoversIt()
        {
            var platform = new AndroidPlatformInterface();
            Exception error;

            Await(platform.PurchaseSelectOption("b1", "c1", "o1", "Tier1", 13, 50, "VCDIA", "VCKEY"), out error);
            // With no balance, the native side refuses with code 402. After the balance is set to
            // 60, the same purchase succeeds, and 60 minus the price of 50 leaves 10.
            Assert.Contains("code:402", error.Message);

            _host.Server.Balance["VCKEY"] = 60;
            var paid = Await(platform.PurchaseSelectOption("b1", "c1", "o1", "Tier1", 13, 50, "VCDIA", "VCKEY"), out error);
            Assert.Null(error);
            Assert.Equal("o1", (string)JToken.Parse(paid.JsonString)["optionId"]);
            Assert.Equal(10, _host.Server.Balance["VCKEY"]);
        }

        [Fact]
        public void ShowPlatformAndNextChapter_ReachTheHost()
        {
            var shown = new System.Collections.Generic.List<bool>();
            _host.PlatformShown += shown.Add;
            var platform = new AndroidPlatformInterface();

            platform.ShowPlatform(true);
            platform.StartNextChapter();

            // No frames are pumped here, so the host must have seen both calls as they were made.
            Assert.Equal(new[] { true }, shown);
            Assert.Equal(1, _host.NextChapterRequests);
        }
    }
}
