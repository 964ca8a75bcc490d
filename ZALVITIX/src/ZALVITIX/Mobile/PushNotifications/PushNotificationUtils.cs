/*
 * Holds the PlayerPrefs key names used for push notifications and turns a device token's bytes
 * into strings.
 */
using System;

namespace ZALVITIX.Mobile.PushNotifications
{
    public static class PushNotificationUtils 
    {
        public const string SettingsPlayerPrefsKeyShouldRegister = "ZALVITIX.Mobile.PushNotifications.ShouldRegisterForPushNotifications";
        public const string SettingsPlayerPrefsKeyDidAskForNotificationPermissions = "ZALVITIX.Mobile.PushNotifications.DidAskForNotificationPermissions";
        public const string PlayerPrefsKeyRemoteRegistrationID = "ZALVITIX.Mobile.PushNotifications.RemoteRegistrationID";

        public static string GetStringIdFromByteArray(byte[] token)
        {
            // BitConverter.ToString gives uppercase hex pairs joined by dashes, so {0x0A, 0x1B}
            // becomes "0A-1B". A null array throws.
            return BitConverter.ToString(token);
        }

        public static string GetHexStringFromByteArray(byte[] token)
        {
            // Each dash becomes a percent sign and one more is put in front, so {0x0A, 0x1B}
            // becomes "%0A%1B", and an empty array gives just "%".
            return "%" + BitConverter.ToString(token).Replace('-', '%');
        }
    }
}
