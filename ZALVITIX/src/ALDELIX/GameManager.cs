/*
 * Drives the game's entry into and exit from a host platform. GameInit parses the launch JSON into
 * a NativeBlock, turns the screen to landscape and points AssetBundleTool at the book's bundles.
 * It then either opens the main page at once or loads the ALDELIX_Main scene from a bundle and
 * opens the page once TextInfoManager stops loading. BackNative may first show the platform's
 * evaluate view, and EwaluateViewBackNative unloads the scene bundle, reports the exit and returns
 * to the Loading scene. The purchase, upload and download methods forward requests to the platform
 * interface and pass its promise results to string callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using ALDELIX.UI;
using UnityEngine.Networking;
using System;
using PELRIMEX.Unity;
using ALDELIX.Utils;
using System.Collections.Generic;
using PELRIMEX.Adapter;

namespace ALDELIX
{
    /// <summary>
    /// Launch payload that the host passes as JSON; NativeInit and GameInit both parse it with
    /// JsonUtility, so field names must match the JSON keys exactly.
    /// </summary>
    [Serializable]
    public class NativeBlock
    {
        /// <summary>
        /// assetsBundle根目录
        /// </summary>
        public string assetBundle;
        /// <summary>
        /// 书id
        /// </summary>
        public string bookId;
        /// <summary>
        /// 章节id
        /// </summary>
        public string chapterId;
        /// <summary>
        /// 书名
        /// </summary>
        public string bookName;
        /// <summary>
        /// 章节名
        /// </summary>
        public string chapterName;
        /// <summary>
        /// 用户id
        /// </summary>
        public string userId = "123";
    }

    public class GameManager : COMSingleton<GameManager>
    {
        /// <summary>
        /// Filled only by NativeInit and read only through GetBlock; GameInit keeps its own parse
        /// in CommonData.nativeBlock instead of this field.
        /// </summary>
        private NativeBlock block;


        GameObject nativeCharacter;
        GameObject nativeLocation;
        GameObject nativeCharacterFace;


        /// <summary>
        /// Static accessor returning the same singleton as Instance, for callers that use the
        /// method form.
        /// </summary>
        public static GameManager getInstance()
        {
            return GameManager.Instance;
        }

        /// <summary>
        /// Switches off Unity's logger for the whole app, so every Debug.Log in this class and
        /// elsewhere is silent after this Start runs.
        /// </summary>
        private void Start()
        {
            UnityEngine.Debug.unityLogger.logEnabled = false;/// 屏蔽/开启Debug.Log
        }

        public NativeBlock GetBlock()
        {
            return block;
        }

        /// <summary>
        /// Only parses and stores the block; it sets no bundle path, orientation or scene, so
        /// GameInit is still needed to start the game.
        /// </summary>
        public void NativeInit(string jsonStr)
        {
            block = JsonUtility.FromJson<NativeBlock>(jsonStr);
        }

        /// <summary>
        /// With a null argument the host setup is skipped and only the scene and page logic below
        /// runs, which suits a re-entry where CommonData and the bundle path are already set.
        /// </summary>
        public void GameInit(string jsonStr = null)
        {
            Debug.Log("GameManager come in");

            if (jsonStr != null)
            {
                //防止游戏打开的时候出现Audio Listener is null错误
                var audioListener = GameObject.Find("Audio Listener");
                if (audioListener)
                {
                    audioListener.GetComponent<AudioListener>().enabled = false;
                }

                // The game runs in landscape; EwaluateViewBackNative puts the screen back to
                // portrait on exit.
                Screen.orientation = ScreenOrientation.LandscapeLeft;

                var nativeBlock = JsonUtility.FromJson<NativeBlock>(jsonStr);
                if (nativeBlock != null)
                {
                    // A null parse leaves any earlier CommonData.nativeBlock in place.
                    CommonData.nativeBlock = nativeBlock;
                }
                // Gives AssetBundleTool the bundle root and book id, which the scene and main-page
                // bundle loads below depend on.
                AssetBundleTool.Instance.SetABPath(nativeBlock.assetBundle, nativeBlock.bookId);
            }

            TextInfoManager textInfo = COMSingleton<TextInfoManager>.Instance;
            UIController uiController = UIController.Instance;

            // If the main scene is already active the page opens right away; otherwise the scene
            // is first loaded from its bundle through the coroutine.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("ALDELIX_Main"))
            {
                OpenMainPage();
            }
            else
            {
                StartCoroutine(LoadMainScene());
            }
        }
        
        /// <summary>
        /// Polls once per frame until a GameObject named UICanvas exists, and only then asks
        /// AssetBundleTool to load ALDELIX_Main. If UICanvas never appears, the coroutine keeps
        /// waiting and the scene is never requested.
        /// </summary>
        IEnumerator LoadMainScene()
        {
            Debug.Log("LoadMainScene");

            GameObject uiCanvas = GameObject.Find("UICanvas");
            while (uiCanvas == null)
            {
                yield return new WaitForEndOfFrame();
                uiCanvas = GameObject.Find("UICanvas");
            }

            AssetBundleTool.Instance.LoadScene("ALDELIX_Main", this,true, delegate () {
                Debug.Log("场景加载完成 IsLoadData：" + TextInfoManager.getInstance().IsLoadData);
                // The page is not opened directly here, because text data may still be loading
                // when the scene finishes.
                StartCoroutine(OpenMainPageIE());
            });
        }

        /// <summary>
        /// Opens the main page exactly once, as soon as IsLoadData reads false, checking once per
        /// frame. If loading has already finished on entry, the page opens without waiting a frame.
        /// </summary>
        IEnumerator OpenMainPageIE()
        {
            if (!TextInfoManager.getInstance().IsLoadData)
            {
                OpenMainPage();
                yield break;
            }
            while (TextInfoManager.getInstance().IsLoadData)
            {
                yield return new WaitForEndOfFrame();
                if (!TextInfoManager.getInstance().IsLoadData)
                {
                    OpenMainPage();
                    yield break;
                }
            }
        }

        /// <summary>
        /// Plays the UI music, registers the main page prefab path with UIController and tries to
        /// open the page from that path.
        /// </summary>
        private void OpenMainPage()
        {
            Debug.Log("AssetsBundle Create");

            AudioSourceController.Instance.PlayUIBgMusic();
            UIController.Instance.MainPage = PrefabPath.UI_MainPage;

            UIMainPage mainPage = UIController.Instance.OpenPage<UIMainPage>(PrefabPath.UI_MainPage, null);

            // A null page means the prefab could not be opened from its path, so it is loaded from
            // the main-page asset bundle and opened from the prefab named UIMainPage.
            if (mainPage == null) {
                AssetBundleTool.Instance.LoadAssetBundle(this, PrefabPath.UI_MainPageAB, delegate (Bundle bundle) {
                    GameObject prefab = bundle.LoadAsset<GameObject>("UIMainPage");
                    UIController.Instance.OpenPage<UIMainPage>(prefab, null);
                });
            }
        }

        /// <summary>
        /// Set while an evaluate-view request is pending so repeated back presses do nothing; both
        /// promise callbacks clear it.
        /// </summary>
        private bool bBack;
        /// <summary>
        /// A count of 0 from GetEvaluateView shows the platform's evaluate view. On success the
        /// view is recorded with AddEvaluateView and the game stays open; on failure it exits
        /// through EwaluateViewBackNative. Any other count exits at once. Example: with a count of
        /// 0, a first press shows the view, and a second press before it resolves returns
        /// immediately because bBack is set.
        /// </summary>
        public void BackNative()
        {
            int pay = COMSingleton<PlayerInfoController>.Instance.GetEvaluateView();

            if (pay == 0)
            {
                if (bBack)
                    return;
                bBack = true;
                Debug.Log("pay=======================0");
                ZALVITIX.GraphicNovel.PELRIMEX.IPlatformInterface platformInterface = PlatformInterfaceProvider.Interface;
                platformInterface.ShowEvaluateView()
                .Then(jsonResponse =>
                {
                    COMSingleton<PlayerInfoController>.Instance.AddEvaluateView();
                    bBack = false;
                }, ex =>
                {
                    bBack = false;
                    EwaluateViewBackNative();
                });
            }
            else
            {
                EwaluateViewBackNative();
            }
        }

        /// <summary>
        /// Exit path back to the host. It unloads the scene bundle, restores portrait, reports the
        /// exit for the current book, hides the platform view, destroys the PELRIMEXClient object,
        /// then loads the Loading scene and forces a garbage collection.
        /// </summary>
        public void EwaluateViewBackNative()
        {
            Debug.Log("go back native");

            if (AssetBundleTool.Instance.sceneBundle != null)
            {
                // Unload(true) also destroys assets already loaded from the bundle, so nothing
                // from the game scene should be used after this.
                AssetBundleTool.Instance.sceneBundle.Unload(true);
            }
            Screen.orientation = ScreenOrientation.Portrait;
            PELRIMEX.PELRIMEXStatistics pelrimexStatistics = PELRIMEX.PELRIMEXStatistics.Instance;
            if (pelrimexStatistics != null)
            {
                // The statistics singleton is checked for null first, so this exit report is
                // skipped when it does not exist.
                pelrimexStatistics.OnExitGame(CommonData.GetBookId());
            }
            ZALVITIX.GraphicNovel.PELRIMEX.IPlatformInterface platformInterface = PlatformInterfaceProvider.Interface;
            platformInterface.ShowPlatform(false);
            // GameObject.Find is called twice; the object is destroyed only if the first lookup
            // finds it.
            if (GameObject.Find("PELRIMEXClient"))
            {
                Destroy(GameObject.Find("PELRIMEXClient").gameObject);
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
            System.GC.Collect();
        }

        /// <summary>
        /// 用于播放器购买非优先级文件
        /// </summary>
        public void BuyDataForNative(string title, int keyPrice, int diaPrice,System.Action<string> success = null, System.Action<string> fail = null)
        {
            // Round-trips the title through UTF-8. The text is unchanged except that unpaired
            // surrogate characters come back as the U+FFFD replacement character, because this
            // encoder replaces invalid characters instead of throwing.
            System.Text.UTF8Encoding md = new System.Text.UTF8Encoding();
            title = md.GetString(md.GetBytes(title));

            ZALVITIX.GraphicNovel.PELRIMEX.IPlatformInterface platformInterface = PlatformInterfaceProvider.Interface;

            // Chooses how to consume the promise: with no callbacks, Done ends it with no
            // handlers; with only success, a single success handler is attached; the final call
            // attaches both handlers.
            if (success == null && fail == null)
            {
                platformInterface.BuyCallPhoneData(title, keyPrice, diaPrice).Done();
                return;
            }
            if (success != null && fail == null)
            {
                platformInterface.BuyCallPhoneData(title, keyPrice, diaPrice)
                    .Then(jsonResponse =>
                    {
                        success.Invoke(jsonResponse.JsonString);
                    });
                return;
            }
            platformInterface.BuyCallPhoneData(title, keyPrice, diaPrice)
            .Then(jsonResponse =>
            {
                success.Invoke(jsonResponse.JsonString);
            }, ex =>
            {
                // The failure callback of this overload gets only the exception's message text.
                fail.Invoke(ex.Message);
            });
        }

        /// <summary>
        /// 用于播放器使用文件
        /// </summary>
        public void BuyDataForNative(string title, int keyPrice, int diaPrice, System.Action<string> success, System.Action<Exception> fail)
        {
            // Same UTF-8 round trip and three-way dispatch as the other overload; the difference
            // is that fail receives the Exception object itself, not its message.
            System.Text.UTF8Encoding md = new System.Text.UTF8Encoding();
            title = md.GetString(md.GetBytes(title));

            ZALVITIX.GraphicNovel.PELRIMEX.IPlatformInterface platformInterface = PlatformInterfaceProvider.Interface;

            if (success == null && fail == null)
            {
                platformInterface.BuyCallPhoneData(title, keyPrice, diaPrice).Done();
                return;
            }
            if (success != null && fail == null)
            {
                platformInterface.BuyCallPhoneData(title, keyPrice, diaPrice)
                    .Then(jsonResponse =>
                    {
                        success.Invoke(jsonResponse.JsonString);
                    });
                return;
            }
            platformInterface.BuyCallPhoneData(title, keyPrice, diaPrice)
            .Then(jsonResponse =>
            {
                success.Invoke(jsonResponse.JsonString);
            }, ex =>
            {
                fail.Invoke(ex);
            });
        }


        /// <summary>
        /// Forwards the paths to the platform upload with the same three-way callback dispatch as
        /// BuyDataForNative; the success callback receives the response's raw JSON string.
        /// </summary>
        public void UploadFiles(List<string> textPaths, System.Action<string> success = null, System.Action<string> fail = null)
        {
            ZALVITIX.GraphicNovel.PELRIMEX.IPlatformInterface platformInterface = PlatformInterfaceProvider.Interface;
            if (success == null && fail == null)
            {
                platformInterface.UploadFiles(textPaths).Done();
                return;
            }
            if (success != null && fail == null)
            {
                platformInterface.UploadFiles(textPaths).Then(jsonResponse =>
                {
                    success.Invoke(jsonResponse.JsonString);
                });
                return;
            }
            platformInterface.UploadFiles(textPaths)
                .Then(jsonResponse =>
                {
                    success.Invoke(jsonResponse.JsonString);
                }, ex =>
                {
                    fail.Invoke(ex.Message);
                });
        }

        /// <summary>
        /// Forwards the dictionary of file lists to the platform download with the same three-way
        /// callback dispatch, returning the raw JSON response or the error message.
        /// </summary>
        public void DownloadFiles(Dictionary<string, List<string>> textDics, System.Action<string> success = null, System.Action<string> fail = null)
        {
            ZALVITIX.GraphicNovel.PELRIMEX.IPlatformInterface platformInterface = PlatformInterfaceProvider.Interface;
            if (success == null && fail == null)
            {
                platformInterface.DownloadFiles(textDics).Done();
                return;
            }
            if (success != null && fail == null)
            {
                platformInterface.DownloadFiles(textDics).Then(jsonResponse =>
                {
                    success.Invoke(jsonResponse.JsonString);
                });
                return;
            }
            platformInterface.DownloadFiles(textDics)
                .Then(jsonResponse =>
                {
                    success.Invoke(jsonResponse.JsonString);
                }, ex =>
                {
                    fail.Invoke(ex.Message);
                });
        }
    }
}
