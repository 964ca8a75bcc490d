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
            // The platform interface is made once per process; its replies come to this object.
            _ = AndroidPlatformWrapper.Instance;
            var statistics = PELRIMEXStatistics.Instance;
            Engine.Frame();
            System.Func<JObject[]> sent = () => host.Server.PlayData.Where(d => (string)d["gameId"] == "book-1").ToArray();

            statistics.OnChapterStarted("book-1");
            Engine.RunFor(5);
            statistics.TriggerOneClick();
            Engine.RunFor(3);
            statistics.TriggerOneClick();
            Assert.Equal(3, (int)JObject.Parse(PlayerPrefs.GetString("PrefKey_PlayDataSave"))["book-1"]["clickCount"]);

            statistics.OnExitGame("book-1");
            Assert.True(Engine.RunUntil(() => sent().Length == 1, 10));
            Assert.Equal(8, (int)sent()[0]["playTime"]);
            Assert.Equal(3, (int)sent()[0]["clickNum"]);
            Engine.Frame();
            Assert.Null(JObject.Parse(PlayerPrefs.GetString("PrefKey_PlayDataSave"))["book-1"]);

            statistics.OnChapterStarted("book-1");
            Engine.RunFor(2);
            statistics.TriggerOneClick();
            Engine.RunFor(590);
            Assert.Single(sent());
            Engine.RunFor(10);
            Assert.Equal(2, sent().Length);
            Assert.Equal(2, (int)sent()[1]["playTime"]);
            Assert.Equal(2, (int)sent()[1]["clickNum"]);
        }
    }
}
