using System.IO;
using UnityEngine;

namespace ZaltaVik.Tools
{
    public class Utils
    {
        /// <summary>
        /// The URL of an asset file: the downloaded copy in persistentDataPath when there is one,
        /// else the one shipped in StreamingAssets.
        /// </summary>
        public static string GetAssetFullPath(string path)
        {
            string local = Application.persistentDataPath + "/" + path;
            if (File.Exists(local))
            {
                return "file://" + local;
            }
            string shipped = Application.streamingAssetsPath + "/" + path;
            return shipped.Contains("://") ? shipped : "file://" + shipped;
        }
    }
}
