/*
 * Downloads one asset bundle by name and passes the result to every caller waiting on it. The
 * constructor queues the first pair of callbacks and starts the download coroutine. CreateBundle
 * answers at once if the bundle is loaded, or adds callbacks to the queue while it is still
 * loading. After a successful load with unloading requested, the bundle unloads itself a second
 * later and leaves AssetBundleTool's cache, so a later request for the same name downloads again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using PELRIMEX.Common;

namespace ALDELIX
{
    public class Bundle
    {
        private IEnumerator _currentDownloaderCoroutine;

        private MonoBehaviour _mono;
        private string _name;
        private AssetBundle _bundle;
        private bool _isLoading;
        private bool _isLoaded;
        private bool _unload;
        private List<System.Action<Bundle>> _succses = new List<System.Action<Bundle>>();
        private List<System.Action> _fails = new List<System.Action>();

        public Bundle(MonoBehaviour mono, string name, System.Action<Bundle> succse, System.Action fail, bool unload)
        {
            _mono = mono;
            _name = name;
            _unload = unload;
            _succses.Add(succse);
            _fails.Add(fail);
            _currentDownloaderCoroutine = LoadAssetBundle();
            CoroutineUtil.StartCoroutine(_currentDownloaderCoroutine);
        }

        /// <summary>
        /// While loading, both callbacks are queued and the unload argument is ignored. Once
        /// loaded, only succse runs, immediately. If neither flag is set, only _unload is updated
        /// and no callback is stored.
        /// </summary>
        public void CreateBundle(System.Action<Bundle> succse, System.Action fail, bool unload)
        {
            if (_isLoaded)
            {
                if (succse != null)
                {
                    succse(this);
                }
            }
            else
            {
                if (_isLoading)
                {
                    if (succse != null)
                    {
                        _succses.Add(succse);
                    }
                    
                    if (fail != null)
                    {
                        _fails.Add(fail);
                    }
                }
                else
                {
                    _unload = unload;
                }
            }
        }

        private IEnumerator LoadAssetBundle()
        {
            _isLoading = true;
            // Each segment gets a leading slash and only the last one is lower-cased, so
            // "Icon/Icon12" becomes "/Icon/icon12".
            string[] strs = _name.Split('/');
            string strName = string.Empty;
            for (int i = 0; i < strs.Length; i++)
            {
                if (i == strs.Length - 1)
                {
                    strName += "/" + strs[i].ToLower();
                }
                else
                {
                    strName += "/" + strs[i];
                }
            }
            string path = AssetBundleTool.Instance.GetABPath + strName;
            Debug.Log("LoadAssetBundle path:"+path);
            using (WWW download = new WWW(path))
            {
                yield return download;
                // On an error the code only logs and drops this entry from the cache. The fail
                // callbacks run only in the not-done branch below.
                if (!string.IsNullOrEmpty(download.error))
                {
                    Debug.Log(download.error);
                    AssetBundleTool.Instance.RemoveBundle(_name);
                    yield break;
                }

                if (download.isDone)
                {
                    _bundle = download.assetBundle;
                    _isLoading = false;
                    _isLoaded = true;
                    for (int i = 0; i < _succses.Count; i++)
                    {
                        if (_succses[i] != null)
                        {
                            _succses[i](this);
                        }
                    }
                    // Unload(false) keeps assets already taken from the bundle. Callers should
                    // therefore load what they need inside the success callback, before this
                    // one-second wait ends.
                    if (_unload)
                    {
                        _unload = false;
                        yield return new WaitForSeconds(1);
                        _bundle.Unload(false);
                        AssetBundleTool.Instance.RemoveBundle(_name);
                    }
                }
                else
                {
                    Debug.LogError("isDone false");
                    for (int i = 0; i < _fails.Count; i++)
                    {
                        if (_fails[i] != null)
                        {
                            _fails[i]();
                        }
                    }
                }
            }
        }

        private IEnumerator DelayUnload()
        {
            yield return new WaitForSeconds(1);
            _bundle.Unload(false);
            AssetBundleTool.Instance.RemoveBundle(_name);
        }

        /// <summary>
        /// _bundle is set only after a successful download, so these wrappers are meant to be
        /// called from a success callback or later.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            return _bundle.LoadAsset<T>(name);
        }
        public T[] LoadAllAssets<T>() where T : Object
        {
            return _bundle.LoadAllAssets<T>();
        }
    }
}
