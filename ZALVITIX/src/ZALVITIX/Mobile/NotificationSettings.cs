/*
 * Asset holding the notification title and, for each language ID, an array of reminder texts that
 * the Android controller picks from at random.
 */
using UnityEngine;

namespace ZALVITIX.Mobile
{
    [CreateAssetMenu(fileName = "NotificationSettings", menuName = "BRANELOR/Notification Settings")]
    public class NotificationSettings : ScriptableObject
    {
        [System.Serializable]
        public class LocalizedReminderData
        {
            public string LanguageID;
            public string[] ReminderTextList;
        }

        public string NotificationTitle => _notificationTitle;

        [SerializeField]
        private string _notificationTitle;

        [SerializeField]
        private LocalizedReminderData[] _localizedReminders;

        /// <summary>
        /// A linear search that returns the first entry whose LanguageID is an exact,
        /// case-sensitive match, or null when none matches. A null _localizedReminders array
        /// throws.
        /// </summary>
        public string[] GetReminderTextList(string languageID)
        {
            foreach (LocalizedReminderData reminderData in _localizedReminders)
            {
                if (reminderData.LanguageID == languageID)
                {
                    return reminderData.ReminderTextList;
                }
            }

            return null;
        }
    }
}
