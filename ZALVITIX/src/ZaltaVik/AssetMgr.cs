using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace ZaltaVik
{
    /// <summary>
    /// An asset and the bundle it is loaded from.
    /// </summary>
    public class Asset
    {
        public string name;
        public Bundle bundle;
    }

    /// <summary>
    /// The bundles listed in the asset info file: an AssetBundles root with one AssetBundle
    /// element per bundle, whose filename is its path and md5 its hash.
    /// </summary>
    public static class AssetMgr
    {
        private static readonly Dictionary<string, Bundle> bundles = new Dictionary<string, Bundle>();

        public static Bundle GetBundle(string name)
        {
            Bundle bundle;
            return bundles.TryGetValue(name, out bundle) ? bundle : null;
        }

        /// <summary>
        /// Reads the asset info file, then calls onFinish, also when the file cannot be read.
        /// </summary>
        public static IEnumerator Init(MonoBehaviour mono, Action onFinish, string assetInfo)
        {
            using (WWW www = new WWW(Tools.Utils.GetAssetFullPath(assetInfo)))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    ReadAssetInfo(www.text);
                }
                else
                {
                    Debug.LogError("AssetMgr: " + assetInfo + ": " + www.error);
                }
            }
            if (onFinish != null)
            {
                onFinish();
            }
        }

        private static void ReadAssetInfo(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.SelectNodes("AssetBundles/AssetBundle"))
            {
                XmlElement element = (XmlElement)node;
                string fileName = element.GetAttribute("filename");
                bundles[fileName] = new Bundle(fileName, element.GetAttribute("md5"), fileName);
            }
        }
    }
}
