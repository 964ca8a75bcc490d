/*
 * Loads asset bundles and bundled scenes over WWW from a single base path. Asset bundles go
 * through a cache of Bundle objects keyed by name. A repeat request joins the existing Bundle. A
 * new name creates a Bundle that starts downloading at once and later takes itself out of the
 * cache, on error or after unloading. Scene loading runs as a coroutine on CoroutineUtil, keeps
 * only one scene bundle at a time, and reports to UILoadingWindow before, during and after the
 * load.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using PELRIMEX.Common;

namespace ALDELIX
{
    public class AssetBundleTool : Singleton<AssetBundleTool>
    {
        private IEnumerator _currentDownloaderCoroutine;

        /// <summary>
        /// The default base is a file URL under persistentDataPath. SetABPath replaces it. Both
        /// Bundle and the scene loader put GetABPath in front of every request path.
        /// </summary>
        private string abPath = "file://" + Application.persistentDataPath + "/ALDELIX/StandaloneWindows/";
        public AssetBundle sceneBundle;
        private Dictionary<string, Bundle> abDic = new Dictionary<string, Bundle>();

        public string GetABPath
        {
            get
            {
                return abPath;
            }

            set
            {
                abPath = value;
            }
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// If the name is already cached, the callbacks are handed to the existing Bundle and no
        /// new download starts. Otherwise the caller's mono is replaced by
        /// GameManager.getInstance() before the Bundle is built. The constructor starts the
        /// download before AddBundle stores the entry.
        /// </summary>
        public void LoadAssetBundle(MonoBehaviour mono, string abName,System.Action<Bundle> succse, System.Action fail = null,bool unLoad = true)
        {
            Debug.Log("abName===" + abName);
            if (abDic.ContainsKey(abName))
            {
                abDic[abName].CreateBundle(succse,fail,unLoad);
                return;
            }
            mono = GameManager.getInstance();
            Bundle bundle = new Bundle(mono, abName, succse,fail,unLoad);            
            AddBundle(abName, bundle);
        }

        public void RemoveBundle(string name)
        {
            if (abDic.ContainsKey(name))
            {
                abDic.Remove(name);
            }
        }

        public void AddBundle(string name, Bundle bundle)
        {
            if (!abDic.ContainsKey(name))
            {
                abDic.Add(name, bundle);
            }
        }

        public void SetABPath(string path,string blockId)
        {
            abPath = path + "/" + blockId + "/";
            GetABPath = abPath;
        }

        public void LoadScene(string sceneName, MonoBehaviour mono,bool isMain = false, UnityAction succse = null)
        {
            Debug.Log("1111==" + sceneName);
            _currentDownloaderCoroutine = LoadScene(sceneName, isMain, succse);
            CoroutineUtil.StartCoroutine(_currentDownloaderCoroutine);
        }

        /// <summary>
        /// The bundle is fetched from GetABPath + "Scene/" + the lower-cased scene name, so
        /// "Town01" reads ".../Scene/town01". The previous scene bundle is unloaded together with
        /// its loaded objects before the download starts.
        /// </summary>
        private IEnumerator LoadScene(string sceneName, bool isMain = false, UnityAction succse = null)
        {
            string abPath = "Scene/" + sceneName.ToLower();
            string path = GetABPath + abPath;
            Debug.Log("2222222====" + path);
            UILoadingWindow.getInstance().LoadSceneBefore();
            if (sceneBundle != null)
            {
                sceneBundle.Unload(true);
            }
            System.GC.Collect();
            using (WWW download = new WWW(path))
            {
                yield return download;
                if (!string.IsNullOrEmpty(download.error))
                {
                    Debug.Log("error==" + download.error);
                    UILoadingWindow.getInstance().LoadSceneNotFound(sceneName, isMain, succse);
                    yield break;
                }

                if (download.isDone)
                {
                    AssetBundle b = download.assetBundle;
                    sceneBundle = b;
                    if (b != null)
                    {
                        Debug.Log("bundle===" + b.mainAsset);
                    }
                    else
                    {
                        Debug.Log("bundle errror is null===");
                    }

                    Debug.Log("333");
                    AsyncOperation async = null;

                    // The handler is first declared as null so the lambda can unsubscribe itself.
                    // It runs on the first sceneLoaded event after subscription, whichever scene
                    // that is. It reads async, which is assigned below before any load can finish.
                    UnityAction<Scene, LoadSceneMode> onSceneLoadedAction = null;
                    onSceneLoadedAction = (Scene scene, LoadSceneMode mode) =>
                    {
                        Debug.Log("async" + async.isDone);
                        UILoadingWindow.getInstance().LoadSceneEnd(succse);

                        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onSceneLoadedAction;
                    };

                    UnityEngine.SceneManagement.SceneManager.sceneLoaded += onSceneLoadedAction;

                    // Main scenes load through Unity directly. The rest go through
                    // ALDELIX.SceneManager.
                    if (isMain)
                    {
                        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
                    }
                    else
                    {
                        async = ALDELIX.SceneManager.getInstance().LoadScene(sceneName, true);
                    }
                    UILoadingWindow.getInstance().LoadSceneBegin(ref async);
                }
                else
                {
                    Debug.LogError("isDone false");
                    UILoadingWindow.getInstance().LoadSceneNotFound(sceneName, isMain, succse);
                    // StopAllCoroutine stops every coroutine on the shared CoroutineUtil runner,
                    // not only this one.
                    CoroutineUtil.StopAllCoroutine();
                }
            }
        }
    }
}
