/*
 * Checks PELRIMEXStatistics, which keeps per-book tap counts and reading time in PlayerPrefs and
 * sends them to the native host. Totals saved by an earlier launch are sent at start. A chapter's
 * totals are sent on exit and then every ten minutes while the chapter stays open. A book's saved
 * entry is removed only after the host has answered. The book-0 data is written before Instance is
 * first used, so that the start-up send can pick it up.
 */
using System.Linq;
using NativeApp;
using Newtonsoft.Json.Linq;
using PELRIMEX;
using PELRIMEX.Adapter;
using UnityEngine;
using Xunit;

namespace Tests.Mobile
{
    public class PlayStatisticsTests : EngineTest
    {
        [Fact]
        public void TapsAndReadingTime_AreSentOnExitAndEveryTenMinutes_AndKeptUntilTheHostConfirms()
        {
            var host = new NativeHost();
            host.Attach();
            // Totals an earlier launch could not send go out at start.
            PlayerPrefs.SetString("PrefKey_PlayDataSave", "{\"book-0\":{\"bookID\":\"book-0\",\"stayTime\":12.6,\"clickCount\":4}}");
            var statistics = PELRIMEXStatistics.Instance;
            System.Func<string, JObject[]> sentFor = book => host.Server.PlayData.Where(d => (string)d["gameId"] == book).ToArray();
            System.Func<JObject[]> sent = () => sentFor("book-1");
            Assert.True(Engine.RunUntil(() => sentFor("book-0").Length == 1, 10));
            // The saved 12.6 seconds arrives as the whole number 13.
            Assert.Equal(13, (int)sentFor("book-0")[0]["playTime"]);
            Assert.Equal(4, (int)sentFor("book-0")[0]["clickNum"]);

            statistics.OnChapterStarted("book-1");
            Engine.RunFor(5);
            statistics.TriggerOneClick();
            Engine.RunFor(3);
            statistics.TriggerOneClick();
            // Only two taps were made, yet the saved count is 3, so starting the chapter counts as
            // one click as well.
            Assert.Equal(3, (int)JObject.Parse(PlayerPrefs.GetString("PrefKey_PlayDataSave"))["book-1"]["clickCount"]);

            statistics.OnExitGame("book-1");
            Assert.True(Engine.RunUntil(() => sent().Length == 1, 10));
            // 5 + 3 seconds of engine time give a play time of 8.
            Assert.Equal(8, (int)sent()[0]["playTime"]);
            Assert.Equal(3, (int)sent()[0]["clickNum"]);
            Engine.Frame();
            // One more frame lets the host's answer arrive, after which the book-1 entry is gone
            // from PlayerPrefs.
            Assert.Null(JObject.Parse(PlayerPrefs.GetString("PrefKey_PlayDataSave"))["book-1"]);

            statistics.OnChapterStarted("book-1");
            Engine.RunFor(2);
            statistics.TriggerOneClick();
            Engine.RunFor(590);
            // After 2 + 590 seconds nothing more has been sent. The periodic send is expected only
            // once 600 seconds have passed.
            Assert.Single(sent());
            Engine.RunFor(10);
            Assert.Equal(2, sent().Length);
            Assert.Equal(2, (int)sent()[1]["playTime"]);
            Assert.Equal(2, (int)sent()[1]["clickNum"]);
            statistics.TriggerOneClick();
            Engine.RunFor(600);
            // The ten-minute send repeats for as long as the chapter stays open.
            Assert.Equal(3, sent().Length);
        }
    }
}
