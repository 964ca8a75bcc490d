/*
 * Keeps two persisted yes/no flags, stored as 0/1 ints in PlayerPrefs under keys chosen at
 * construction. A missing key reads as false. Setters write and save only when the value changes,
 * and turning push notifications on or off raises IsOnValueChanged.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZALVITIX.Mobile.PushNotifications
{
    public class PushNotificationSettings
    {
        public bool PushNotificationsIsOn
        {
            get
            {
                // Convert.ToBoolean treats any nonzero stored int as true.
                return PlayerPrefs.HasKey(_playerPrefsKeyShouldRegister) && System.Convert.ToBoolean(PlayerPrefs.GetInt(_playerPrefsKeyShouldRegister));
            }

            set       
            {
                if (PushNotificationsIsOn != value)
                {
                    PlayerPrefs.SetInt(_playerPrefsKeyShouldRegister, Convert.ToInt32(value));
                    PlayerPrefs.Save();
                    // The event receives the value read back from PlayerPrefs, which matches the
                    // value just written.
                    IsOnValueChanged?.Invoke(PushNotificationsIsOn);
                }
            }
        }

        public bool DidAskForNotificationPermissions
        {
            get
            {
                return PlayerPrefs.HasKey(_playerPrefsKeyDidAskToRegister) && System.Convert.ToBoolean(PlayerPrefs.GetInt(_playerPrefsKeyDidAskToRegister));
            }

            set
            {
                if (DidAskForNotificationPermissions != value)
                {
                    PlayerPrefs.SetInt(_playerPrefsKeyDidAskToRegister, Convert.ToInt32(value));
                    PlayerPrefs.Save();
                }
            }
        }

        public event Action<bool> IsOnValueChanged;

        readonly string _playerPrefsKeyShouldRegister;
        readonly string _playerPrefsKeyDidAskToRegister;

        public PushNotificationSettings(string playerPrefsKeyShouldRegister = PushNotificationUtils.SettingsPlayerPrefsKeyShouldRegister,
            string playerPrefsKeyDidAskToRegister = PushNotificationUtils.SettingsPlayerPrefsKeyDidAskForNotificationPermissions)
        {
            // Only the first key falls back to its default when blank. A blank second key is
            // stored as given.
            if (string.IsNullOrWhiteSpace(playerPrefsKeyShouldRegister))
            {
                playerPrefsKeyShouldRegister = PushNotificationUtils.SettingsPlayerPrefsKeyShouldRegister;
            }

            _playerPrefsKeyShouldRegister = playerPrefsKeyShouldRegister;
            _playerPrefsKeyDidAskToRegister = playerPrefsKeyDidAskToRegister;
        }
    }
}
