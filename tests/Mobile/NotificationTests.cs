/*
 * Checks NotificationController's reminder scheduling against LocalNotification's pending and
 * cancelled lists. On pause, the test expects the explicitly scheduled notification and one
 * reminder per localized reminder text to be queued, all with the configured title. On resume, or
 * when a new controller is created, those notifications are expected to be cancelled. The
 * constructor clears the lists before every test, so counts start from zero.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Localization;
using ZALVITIX.Mobile;
using ZALVITIX.Mobile.External;

namespace Tests.Mobile
{
    public class NotificationTests : EngineTest
    {
        public NotificationTests()
        {
            LocalNotification.Clear();
            // As ClientInstaller does at start.
            VersionedPlayerPrefs.Init(1);
        }

        /// <summary>
        /// Builds settings with the title Stories and three English reminder texts. The language
        /// controller has en as its only and default language, so the expected reminders are a, b
        /// and c.
        /// </summary>
        private static NotificationController CreateController()
        {
            var settings = ScriptableObject.CreateInstance<NotificationSettings>();
            JsonUtility.FromJsonOverwrite("{\"_notificationTitle\":\"Stories\",\"_localizedReminders\":[{\"LanguageID\":\"en\",\"ReminderTextList\":[\"a\",\"b\",\"c\"]}]}", settings);
            var english = ScriptableObject.CreateInstance<LanguageData>();
            JsonUtility.FromJsonOverwrite("{\"_id\":\"en\"}", english);
            var languages = new LanguageSettingsController(new LanguageSettingsController.Settings { defaultLanguageID = "en", languageDataArray = new[] { english } });
            return new NotificationController(settings, languages);
        }

        [Fact]
        public void Reminders_AreScheduledOnPause_AndCancelledOnResume()
        {
            var controller = CreateController();
            controller.TryScheduleNotification(DateTime.UtcNow.AddHours(3), "come back");

            controller.OnApplicationPause();

            var pending = LocalNotification.Pending;
            Assert.Equal(4, pending.Count);
            Assert.All(pending, n => Assert.Equal("Stories", n.Title));
            Assert.Equal(new[] { "a", "b", "c", "come back" }, pending.Select(n => n.Message).OrderBy(m => m));
            // Reminders, unlike the explicitly scheduled message, must fall between local hours 8
            // and 22. The latest notification must be due roughly a week from now.
            Assert.All(pending.Where(n => n.Message != "come back"), n => Assert.InRange(n.DueUtc.ToLocalTime().Hour, 8, 22));
            Assert.InRange((pending.Max(n => n.DueUtc) - DateTime.UtcNow).TotalDays, 6.9, 8.1);

            var ids = pending.Select(n => n.Id).ToList();
            controller.OnApplicationResume();
            // Resume must empty the pending list, and every ID that was pending must be among the
            // cancelled ones; Subset checks that ids is contained in Cancelled.
            Assert.Empty(LocalNotification.Pending);
            Assert.Subset(LocalNotification.Cancelled.ToHashSet(), ids.ToHashSet());
        }

        [Fact]
        public void RemindersLeftByAnEarlierLaunch_AreCancelledAtStart()
        {
            // Only the three reminders are pending here, because nothing was scheduled explicitly.
            // Creating a second controller then plays the part of a later launch.
            CreateController().OnApplicationPause();
            var ids = LocalNotification.Pending.Select(n => n.Id).ToList();
            Assert.Equal(3, ids.Count);

            CreateController();

            Assert.Subset(LocalNotification.Cancelled.ToHashSet(), ids.ToHashSet());
            Assert.Empty(LocalNotification.Pending);
        }
    }
}
