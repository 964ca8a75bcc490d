/*
 * Static accessors that describe the running device: a platform label, an OS version, the model,
 * the unique identifier and the app version. OsVersion combines the platform label with a version
 * taken from SystemInfo.operatingSystem by regex. On Android the version comes from the API level
 * through a lookup table. On iOS the version is copied from the string, and any failed match gives
 * "0.0".
 */
using System.Text.RegularExpressions;
using UnityEngine;

using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Utils
{
    public static class DeviceInfoUtil
    {
        public static string Platform
        {
            get
            {
                // Any platform not named here, including desktop players and WebGL, is reported as
                // "linux".
                if (Application.platform == RuntimePlatform.Android) return "android";
                if (Application.platform == RuntimePlatform.IPhonePlayer) return "ios";
                if (Application.platform == RuntimePlatform.OSXEditor) return "osx";
                if (Application.platform == RuntimePlatform.WindowsEditor) return "windows";
                return "linux";
            }
        }

        public static string OsVersion 
        {
            get
            {
                // For example, "android 8.0" or "ios 12.1".
                return Platform+" "+GetOSVersionString();
            }
        }

        public static string Device
        {
            get
            {
                return SystemInfo.deviceModel;
            }
        }

        public static string ID
        {
            get
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        public static string Build
        {
            get
            {
                return Application.version;
            }
        }

        public static string InstalledFromAppstore
        {
            get
            {
                // A constant, not a value read from the device.
                return "vendorID";
            }
        }

        private static string GetOSVersionString()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Needs exactly two digits after "API-", so a string containing "API-26" matches.
                // Substring(4) skips the "API-" prefix and leaves 26.
                Match match = Regex.Match(SystemInfo.operatingSystem, @"API-[0-9][0-9]");
                if (!match.Success) return "0.0";
                return ConvertAndroidApiToVersion(int.Parse(match.Value.Substring(4)));
            }
            
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The match takes the major version and one minor digit: "iOS 12.1.4" yields "OS
                // 12.1", and Substring(3) leaves "12.1". A third component is dropped.
                Match match = Regex.Match(SystemInfo.operatingSystem, @"OS [0-9][0-9]?\.[0-9]");
                if (!match.Success) return "0.0";
                return match.Value.Substring(3);
            }

            return "0.0";
        }

        private static string ConvertAndroidApiToVersion(int api)
        {
            switch (api)
            {
                case 1: return "1.0";
                case 2: return "1.1";
                case 3: return "1.5";
                case 4: return "1.6";
                case 5: return "2.0";
                case 6: return "2.0";
                case 7: return "2.1";
                case 8: return "2.2";
                case 9: return "2.3";
                case 10: return "2.3";
                case 11: return "3.1";
                case 12: return "3.2";
                case 13: return "4.0";
                case 14: return "4.0";
                case 15: return "4.0";
                case 16: return "4.1";
                case 17: return "4.2";
                case 18: return "4.3";
                case 19: return "4.4";
                case 20: return "4.4";
                case 21: return "5.0";
                case 22: return "5.1";
                case 23: return "6.0";
                case 24: return "7.0";
                case 25: return "7.1";
                case 26: return "8.0";
                case 27: return "8.0";
                // Any API level above 27 also maps to "8.0".
                default: return "8.0";
            }
        }
    }
}
