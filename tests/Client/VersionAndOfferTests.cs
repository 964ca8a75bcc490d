/*
 * Checks two client flows against local fakes. VersionUpdateController must choose between a
 * forced update popup, an optional one or none from the versions the admin backend reports. Offers
 * are read from a JSON file in persistentDataPath. Popups records every window shown so the
 * version test can read back the dialog properties, and the static backend is cleared in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AdminServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core.UI;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovelClient.Control;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.GraphicNovelClient.IO;
using ZALVITIX.GraphicNovelClient.UI;
using ZALVITIX.GraphicNovel.IO;
using ZALVITIX.Mobile;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks;

namespace Tests.Client
{
    public class VersionAndOfferTests : EngineTest
    {
        public override void Dispose()
        {
            AdminBackendServer.Current = null;
            base.Dispose();
        }

        /// <summary>Popups as the player sees them: the ID and properties of each one shown.</summary>
        private class Popups : IOverlayWindowController
        {
            /// <summary>
            /// Filled by ShowWindow and cleared by the check helper before each version check.
            /// </summary>
            public readonly List<KeyValuePair<string, IWindowProperties>> Shown = new List<KeyValuePair<string, IWindowProperties>>();
            /// <summary>
            /// None of these events is raised by this class.
            /// </summary>
            public event Action FirstWindowShown;
            public event Action LastWindowHidden;
            public event Action<string, string> CurrentWindowChanged;
            public IOverlayWindow CurrentWindow => null;
            public bool IsShowingWindow => false;

            /// <summary>
            /// Records the window ID and properties without showing anything, and drops the
            /// animated flag.
            /// </summary>
            public void ShowWindow(string windowID, IWindowProperties properties = null, bool animated = true)
            {
                Shown.Add(new KeyValuePair<string, IWindowProperties>(windowID, properties));
            }

            public void HideWindow(string windowID, bool animated = true) { }
            public void UpdateWindowProperties(string windowID, IWindowProperties properties) { }
            public void HideAllWindows() { }
            public void RegisterWindowPrefab(GameObject prefab, string windowID = null) { }
            /// <summary>
            /// Answers true for any ID.
            /// </summary>
            public bool HasWindow(string windowID) => true;
            public void SetWindowGrayOverlayActive(string windowID, bool value) { }
            public bool TryNavigateBackwards() => false;
        }

        [Fact]
        public void VersionCheck_AsksForAForcedUpdate_OffersAnOptionalOneOncePerBuild_AndIsQuietWhenUpToDate()
        {
            var backend = new AdminBackendServer();
            AdminBackendServer.Current = backend;
            var popups = new Popups();
            // Two Popups are passed, but only the second one, held in popups, is read by the test.
            var ui = new CoreUIController(new CoreUIController.Settings { ScreenPrefabs = new List<GameObject>(), PopupPrefabs = new List<GameObject>() },
                new Popups(), popups, null);
            var controller = new VersionUpdateController(ui, new RemoteApiRequestSender(new GameSparksServer()));
            // Each check installs the backend versions, clears the record, asks for an update and
            // runs one engine second. SingleOrDefault yields null properties when no popup
            // appeared and throws if more than one did.
            Func<JObject, ConfirmationDialogPopupProperties> check = versions =>
            {
                backend.Versions = versions;
                popups.Shown.Clear();
                controller.UpdateCurrentVersion();
                Engine.RunFor(1);
                return (ConfirmationDialogPopupProperties)popups.Shown.SingleOrDefault().Value;
            };
            // Numeric, since the cases below add 1 to it.
            var local = MobileAppSettings.Instance.GamesparksAPIVersion;

            // Server and minimum versions equal the local one and the client version equals the
            // app's, so no popup is shown.
            Assert.Null(check(new JObject { { "GS_version", local }, { "GS_minSupportedVersion", local }, { "CL_version", Application.version } }));

            // The minimum supported version is above the local one, so the dialog cannot be
            // dismissed.
            var forced = check(new JObject { { "GS_version", local + 1 }, { "GS_minSupportedVersion", local + 1 } });
            Assert.Equal("Your version is not up-to-date", forced.DialogText);
            Assert.False(forced.CanBeDismissed);

            // Newer server version, but the local one is still supported: an optional dialog
            // appears for build 41, none appears on a second check with the same build, and one
            // appears again once the build changes to 42.
            var optional = new JObject { { "GS_version", local + 1 }, { "GS_minSupportedVersion", local }, { "CL_build", 41 } };
            Assert.Equal("Would you like to install the current version?", check(optional).DialogText);
            Assert.Null(check(optional));
            optional["CL_build"] = 42;
            Assert.NotNull(check(optional));
        }

        [Fact]
        public void Offers_AreReadFromTheOffersFile()
        {
            // The starter offer has maxQuantity 1 and purchased 1, so it is expected not
            // purchasable; the diamonds offer has no maxQuantity and is purchasable.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "offers.json"),
                "{\"timestamp\":1700000000000,\"offers\":[" +
                "{\"id\":\"starter\",\"isDefault\":true,\"currencies\":[{\"amount\":5,\"code\":\"VCKEY\"},{\"amount\":20,\"code\":\"VCDIA\"}]," +
                "\"icon\":\"icons/starter.png\",\"type\":\"promo\",\"maxQuantity\":1,\"purchased\":1,\"googleProductId\":\"com.example.starter\"}," +
                "{\"id\":\"diamonds\",\"currencies\":[{\"amount\":100,\"code\":\"VCDIA\"}],\"type\":\"currency\",\"googleProductId\":\"com.example.dia100\"}]}");
            var sender = new RemoteApiRequestSender(new GameSparksServer());
            var cache = new RuntimeCacheController(new UrlResolverJsonDeserializer(sender));
            // As ClientInstaller builds it.
            var source = new LocalDataSource<Offer>(UrlUtils.GetPersistentDataUrl("offers.json"),
                new OfferJsonDeserializer(sender, cache.DownloadableCacheReader, cache.DownloadableCacheWriter), "offers");

            // The source reads offers.json by its persistent-data URL, and its third argument
            // matches the name of the file's JSON array.
            TimestampedCollection<Offer> read = null;
            // No engine run follows, so the assertions expect the promise to have resolved during
            // this call.
            source.GetAvailableDataAsync().Then(r => read = r);

            // The file's millisecond timestamp is expected back unchanged.
            Assert.Equal(1700000000000, read.Timestamp.ToEpochMs());
            var offers = read.Collection.ToList();
            Assert.Equal(new[] { "starter", "diamonds" }, offers.Select(o => o.ID));
            // Amounts are filed by currency code: "VCKEY" into Keys and "VCDIA" into Diamonds.
            Assert.Equal(5, offers[0].CurrencyAmounts.Keys);
            Assert.Equal(20, offers[0].CurrencyAmounts.Diamonds);
            Assert.True(offers[0].IsDefault);
            Assert.False(offers[0].CanPurchase);
            Assert.Equal("com.example.starter", offers[0].ProductId);
            Assert.Equal(100, offers[1].CurrencyAmounts.Diamonds);
            Assert.True(offers[1].CanPurchase);
        }
    }
}
