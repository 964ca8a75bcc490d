using System.IO;
using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// file:// URLs for local paths and for paths under the streaming assets and persistent data
    /// folders.
    /// </summary>
    public static class UrlUtils
    {
        public static string GetFileUrl(string path)
        {
            if (path.Contains("://"))
                return path;

            return "file://" + path.Replace('\\', '/');
        }

        public static string GetStreamingAssetsUrl(string relativePath)
        {
            return GetFileUrl(Path.Combine(Application.streamingAssetsPath, relativePath));
        }

        public static string GetPersistentDataUrl(string relativePath)
        {
            return GetFileUrl(Path.Combine(Application.persistentDataPath, relativePath));
        }
    }
}
