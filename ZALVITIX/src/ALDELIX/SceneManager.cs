/*
 * Wraps Unity scene loading for the game. It remembers the latest asynchronous load, logs its
 * progress every frame and stops tracking once progress reaches 0.9. LoadSceneByPath downloads or
 * reuses a cached asset bundle, switches to Chapter1 if it is not already active, opens the reader
 * page and then unloads the bundle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace ALDELIX
{
    public class SceneManager : COMSingleton<SceneManager>
    {
        static SceneManager instance;

        private AsyncOperation _async;
        private bool _bFlowchat = false;

        public static SceneManager getInstance()
        {
            return SceneManager.Instance;
        }

        private void Update()
        {
            if (_async != null)
            {
                Debug.Log("_async==" + _async.progress);
                // Progress at or above 0.9 counts as finished here, and the handle is dropped so
                // logging stops.
                if (_async.progress >= 0.9f)
                {
                    _async = null;
                }
            }
        }

        /// <summary>
        /// Stops all audio before starting the load. The scene-index overload below does not stop
        /// audio.
        /// </summary>
        public AsyncOperation LoadScene(string sceneName, bool bFlowchat = true)
        {
            AudioSourceController.Instance.StopAll();

            _async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
            _bFlowchat = bFlowchat;
            return _async;
        }

        public void LoadScene(int sceneId, bool bFlowchat = true)
        {
            _async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneId);
            _bFlowchat = bFlowchat;
        }

        public void LoadSceneByPath(string path)
        {
            StartCoroutine(LoadSceneName(path));
        }

        System.Collections.IEnumerator LoadSceneName(string path)
        {
            // Version 1 means a bundle already cached for this URL under version 1 is reused
            // instead of downloaded.
            WWW download = WWW.LoadFromCacheOrDownload(path, 1);

            yield return download;
            AssetBundle bundle = download.assetBundle;
            // A download error is only logged; the isDone check below still decides whether the
            // scene and page open.
            if (download.error != null)
            {
                Debug.LogError(download.error);
            }
            if (download.isDone)
            {
                string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                // Chapter1 is loaded only when it is not already the active scene; the reader page
                // opens in either case.
                if (!scene.Equals("Chapter1"))
                {
                    _async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Chapter1");
                    _bFlowchat = true;
                }
                UIController.Instance.OpenPage<UIReaderPage>(PrefabPath.UI_Reader_Page, null);
            }
            else {
                Debug.LogError("isDone false");
            }
            if (bundle != null)
            {
                // Unload(false) frees the bundle but keeps any assets already loaded from it.
                bundle.Unload(false);
            }
        }
    }

}
