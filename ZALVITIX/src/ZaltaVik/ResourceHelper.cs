/*
 * Bundle wraps a Unity AssetBundle read from a path through a WWW coroutine, and its asset and
 * unload methods forward to that bundle. Callers therefore need Load to have finished first, which
 * IsLoaded reports. ResourceHelper stores itself as a static instance in Awake and starts
 * AssetMgr.Init with "assetinfo.xml" and the current onFinish callback.
 */
using System;
using System.Collections;
using UnityEngine;
namespace ZaltaVik
{
    public class Bundle
    {
        public string name;
        public string md5;
        public string path;

        private AssetBundle assetBundle;

        public Bundle(string _name, string _md5, string _path)
        {
            name = _name;
            md5 = _md5;
            path = _path;
        }

        public IEnumerator Load()
        {
            // Once a bundle is held, repeat calls return at once, so Load can be yielded on many
            // times.
            if (assetBundle != null)
                yield break;

            Debug.Log("Utils.GetAssetFullPath(path)===="+Tools.Utils.GetAssetFullPath(path));
            using (var www = new WWW(Tools.Utils.GetAssetFullPath(path)))
            {
                yield return www;
                assetBundle = www.assetBundle;
            }
        }
        public void UnLoad()
        {
            // The false argument releases the bundle but keeps assets already loaded from it
            // alive; passing true to the overload destroys them too.
            assetBundle.Unload(false);
        }

        public void UnLoad(bool unloadAllLoadedObjects)
        {
            assetBundle.Unload(unloadAllLoadedObjects);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return assetBundle.LoadAssetAsync(name, type);
        }

        public UnityEngine.Object LoadAsset(string name, Type type)
        {
            return assetBundle.LoadAsset(name, type);
        }
        public UnityEngine.Object[] LoadAllAssets()
        {
            return assetBundle.LoadAllAssets();
        }

        public bool IsLoaded
        {
            get { if (assetBundle == null) return false; else return true; }
        }
    }
    public class ResourceHelper : MonoBehaviour
    {
        private string assetInfo;
        public Action onFinish;
        private static ResourceHelper Instance;

        void Awake()
        {
            Instance = this;
            // onFinish is read at this moment, so a callback set after Awake only reaches a later
            // explicit LoadAssetInfo call.
            LoadAssetInfo("assetinfo.xml");
        }
        public void LoadAssetInfo(string assetInfo = "assetinfo.xml")
        {
            this.assetInfo = assetInfo;
            StartCoroutine(AssetMgr.Init(this,onFinish,assetInfo));
        }

        public static ResourceHelper getInstance()
        {
            // Returns the most recently awakened ResourceHelper, or null before any has awakened.
            return Instance;
        }

        void OnDestroy()
        {
            StopCoroutine(AssetMgr.Init(this,onFinish,assetInfo));
        }
    }
}
