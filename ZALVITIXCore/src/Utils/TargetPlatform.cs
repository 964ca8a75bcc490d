/*
 * Maps a Unity RuntimePlatform to the lowercase name used as a key of platformsInfo.
 */
using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// The platform names used as keys of an asset package's platformsInfo.
    /// </summary>
    public static class TargetPlatform
    {
        public static string GetName(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "android";
                case RuntimePlatform.IPhonePlayer:
                    return "ios";
                case RuntimePlatform.WebGLPlayer:
                    return "webgl";
                // The editor and the player of one OS share a name, so the editor reads the
                // player's entry.
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return "osx";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return "windows";
                // Any other platform, such as LinuxPlayer, gets "default".
                default:
                    return "default";
            }
        }
    }
}
