/*
 * Schedules local notifications on Android and holds them back until the app is paused. Requests
 * from TryScheduleNotification and the generated reminders wait in _pendingNotifications.
 * OnApplicationPause first adds the reminders and then hands every entry still in the future to
 * LocalNotification. OnApplicationResume and the constructor cancel everything. IDs come from a
 * persisted counter, and the IDs of scheduled notifications are saved in VersionedPlayerPrefs as a
 * JSON array, so a later run can cancel notifications left over from an earlier session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Mobile.External;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ZALVITIX.Mobile
{
    public class AndroidNotificationController : INotificationController
    {
        public class NotificationData
        {
            public int ID;
            public string Text;
            public DateTime Time;
        }

        private NotificationSettings _notificationSettings;
        private ILanguageSettingsController _languageSettingsController;

        private const string RequestedPermissionCountKey = "ZALVITIX.Client.NotificationController.RequestedPermissionCount";
        private const string NotificationCountKey = "ZALVITIX.Client.NotificationController.NotificationCount";
        private const string ActiveNotificationIdsKey = "ZALVITIX.Client.NotificationController.ActiveNotificationPelrimex";

        /* Reminder to not trigger after 10pm */
        private const int EarliestReminderHour = 8;
        /// <summary>
        /// The hour test in GetAllowedTime is strictly greater, so a time at 22:xx is still allowed
        /// and only 23:xx gets moved.
        /// </summary>
        private const int LatestReminderHour = 22;

        private List<NotificationData> _pendingNotifications;
        private List<int> _activeNotificationIds;

        /* to support fast mode reminders */
        private bool _isFastModeEnabled;

        /// <summary>
        /// Offsets for the three reminders queued on each pause. In fast mode the same numbers are
        /// read as minutes, giving 1, 2 and 7 minutes.
        /// </summary>
        private int[] _reminderIntervalsInDays = new int[] { 1, 2, 7 };

        public AndroidNotificationController
        (
            NotificationSettings notificationSettings,
            ILanguageSettingsController languageSettingsController,
            bool fastMode = false
        )
        {
            _notificationSettings = notificationSettings;
            _languageSettingsController = languageSettingsController;
            _isFastModeEnabled = fastMode;
            _pendingNotifications = new List<NotificationData>();
            _activeNotificationIds = new List<int>();

            // Loading comes first so that CancelAllNotifications can cancel by ID the
            // notifications saved by a previous run.
            LoadActiveNotificationIds();
            CancelAllNotifications();
        }

        private void LoadActiveNotificationIds()
        {
            _activeNotificationIds = new List<int>();
            if (VersionedPlayerPrefs.HasKey(ActiveNotificationIdsKey))
            {
                string value = VersionedPlayerPrefs.GetString(ActiveNotificationIdsKey);
                // The stored value is the JSON array written by SaveActiveNotificationIds, for
                // example [3,4,5], and each element is read back as an int.
                JToken list = JToken.Parse(value);
                foreach (JToken token in list)
                {
                    _activeNotificationIds.Add(token.Value<int>());
                }
            }
        }

        private void SaveActiveNotificationIds()
        {
            JArray tokens = new JArray(_activeNotificationIds);
            VersionedPlayerPrefs.SetString(ActiveNotificationIdsKey, tokens.ToString());
            VersionedPlayerPrefs.Save();
        }

        public event Action RequestPermissionEvent;

        public bool IsSystemPermissionGranted()
        {
            return true;
        }

        public int GetRequestedPermissionCount()
        {
            // A missing key counts as zero requests.
            return VersionedPlayerPrefs.HasKey(RequestedPermissionCountKey) ? VersionedPlayerPrefs.GetInt(RequestedPermissionCountKey) : 0;
        }

        public void OnRequestPermission()
        {
            int count = GetRequestedPermissionCount();
            // Each call adds one to the persisted count and saves it straight away.
            VersionedPlayerPrefs.SetInt(RequestedPermissionCountKey, count + 1);
            VersionedPlayerPrefs.Save();
        }

        public void OnGrantClientPermission()
        {

        }

        public void OnApplicationPause()
        {
            // The reminders must be queued before sending, because only _pendingNotifications is
            // handed to the platform.
            SetReminders();
            SendPendingNotifications();
        }

        public void OnApplicationResume()
        {
            CancelAllNotifications();
        }

        /// <summary>
        /// An ID is taken from the persisted counter even when permission is refused. The
        /// notification is only queued and reaches the platform at the next pause, unless a resume
        /// cancels it first.
        /// </summary>
        public bool TryScheduleNotification(DateTime time, string text)
        {
            NotificationData notification = new NotificationData()
            {
                ID = GetNotificationID(),
                Time = time,
                Text = text
            };

            bool isPermissionGranted = IsSystemPermissionGranted();
            if (isPermissionGranted)
            {
                ScheduleNotification(notification);
            }

            return isPermissionGranted;
        }

        /// <summary>
        /// Cancels each remembered ID and then everything on the platform, and clears both lists.
        /// The now-empty ID list is persisted, so the next run does not cancel these IDs again.
        /// </summary>
        public void CancelAllNotifications()
        {
            foreach (int id in _activeNotificationIds)
            {
                LocalNotification.CancelNotification(id);
            }

            _pendingNotifications.Clear();
            _activeNotificationIds.Clear();

            SaveActiveNotificationIds();
            LocalNotification.CancelAllNotifications();
        }

        private void ScheduleNotification(NotificationData notification)
        {
            _pendingNotifications.Add(notification);
        }

        private void SendPendingNotifications()
        {
            foreach (NotificationData notification in _pendingNotifications)
            {
                // Time is compared with UtcNow, so it must be in UTC. Entries already due are
                // dropped without being sent, and the Int64 cast drops fractions of a second.
                double secondsUntilDelivery = (notification.Time - DateTime.UtcNow).TotalSeconds;
                if (secondsUntilDelivery > 0)
                {
                    LocalNotification.SendNotification(
                        notification.ID,
                        (Int64) secondsUntilDelivery,
                        _notificationSettings.NotificationTitle,
                        notification.Text,
                        Color.black,
                        true,
                        true,
                        true,
                        string.Empty,
                        LocalNotification.NotificationExecuteMode.Inexact);
                    _activeNotificationIds.Add(notification.ID);
                }
            }

            // The queue is cleared whether or not each entry was sent.
            _pendingNotifications.Clear();
        }

        private void SetReminders()
        {
            bool isPermissionGranted = IsSystemPermissionGranted();
            if (!isPermissionGranted)
            {
                return;
            }

            // If no text list exists for the selected language, GetReminderTextList returns null
            // and ToList throws. If the list is empty, the indexing below throws.
            var notificationTexts = _notificationSettings.GetReminderTextList(_languageSettingsController.SelectedLanguage.ID).ToList();

            for (int i = 0; i < _reminderIntervalsInDays.Length; i++)
            {
                int reminderDaysCount = _reminderIntervalsInDays[i];

                /* Reminder to push only from 8am - 10pm */
                DateTime timeUtc = DateTime.UtcNow.AddDays(reminderDaysCount);
                if (_isFastModeEnabled)
                {
                    timeUtc = DateTime.UtcNow.AddMinutes(reminderDaysCount);
                }

                // The hour window is applied to the player's local hour, then converted back to UTC.
                timeUtc = GetAllowedTime(timeUtc.ToLocalTime()).ToUniversalTime();

                // The int overload of Random.Range excludes its upper bound, so every index is
                // valid. The chosen text is removed while more than one is left, so the three
                // reminders differ when at least three texts exist, and the last remaining text is
                // reused.
                int textIndex = Random.Range(0, notificationTexts.Count);
                string text = notificationTexts[textIndex];
                if (notificationTexts.Count > 1)
                {
                    notificationTexts.RemoveAt(textIndex);
                }

                NotificationData notification = new NotificationData()
                {
                    ID = GetNotificationID(),
                    Time = timeUtc,
                    Text = text
                };

                ScheduleNotification(notification);
                _activeNotificationIds.Add(notification.ID);
                SaveActiveNotificationIds();
            }
        }

        /// <summary>
        /// Example: 03:30 has hour 3, which is below 8, so five hours are added to give 08:30.
        /// 23:15 has hour 23, which is above 22, so one day is added and 15 hours are taken off,
        /// giving 08:15 the next day. Minutes and seconds are kept.
        /// </summary>
        private DateTime GetAllowedTime(DateTime requestedTime)
        {
            DateTime modifiedTime = requestedTime;
            int hour = requestedTime.Hour;
            if (hour < EarliestReminderHour)
            {
                //time too early, push it back to the correct time
                modifiedTime = requestedTime.AddHours(EarliestReminderHour - hour);
            }

            if (hour > LatestReminderHour)
            {
                //time too late, push it forward a day and to the correct time.
                modifiedTime = requestedTime.AddDays(1).AddHours(EarliestReminderHour - hour);
            }

            return modifiedTime;
        }

        /// <summary>
        /// A counter persisted across runs, so IDs start at 1 on a fresh install and keep rising.
        /// Every call saves at once, so an ID that has been handed out is never reused, even after
        /// a crash.
        /// </summary>
        private int GetNotificationID()
        {
            int count = 0;
            if (VersionedPlayerPrefs.HasKey(NotificationCountKey))
            {
                count = VersionedPlayerPrefs.GetInt(NotificationCountKey);
            }
            count++;
            VersionedPlayerPrefs.SetInt(NotificationCountKey, count);
            VersionedPlayerPrefs.Save();

            return count;
        }
    }
}
