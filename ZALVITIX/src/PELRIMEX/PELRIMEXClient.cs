/*
 * Unity-side entry point that receives JSON to play an inserted story chapter or to start the
 * ALDELIX learning unit. One persistent instance is kept: Awake records it and keeps its object
 * across scene loads, and Instance creates one on demand. Start hides three placeholder UIs found
 * in the scene and destroys a fixed set of named objects. StartChapter shows the placeholders
 * again and makes sure the Main scene is active. A coroutine then builds a Book from the JSON
 * through the installer's deserializer and starts its first chapter on the book store controller.
 * StartALDELIX hides the placeholders and hands its JSON to the ALDELIX game manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovelClient;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Fungus;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Dialogue;

namespace PELRIMEX
{
    class Expection
    {

    }
}

namespace PELRIMEX.Adapter
{

    public class PELRIMEXClient : MonoBehaviour
    {
        /// <summary>
        /// May be left unset in the inspector; Init looks it up in the scene while it is null.
        /// </summary>
        [SerializeField]
        private ClientInstaller _clientInstaller;

        [SerializeField]
        private AVGPlatformAdapter _avgPlatformAdapter;

        /// <summary>
        /// Filled in Start only when a matching clone exists, so these may stay null. Callers test
        /// them with Unity's implicit bool.
        /// </summary>
        PlaceholderGraphicNovelCharacter PlaceholderGraphicNovelCharacter;
        PlaceholderGraphicNovelLocation PlaceholderGraphicNovelLocation;
        GraphicNovelCharacterFace PlaceholderGraphicNovelCharacterFace;

        private static PELRIMEXClient _instance;

        /// <summary>
        /// Returns the instance recorded by Awake, or builds a new GameObject with this component
        /// when none exists. AddComponent runs Awake at once, which also assigns _instance.
        /// </summary>
        public static PELRIMEXClient Instance
        {
            get{
                if(_instance==null){
                    _instance = new GameObject("PELRIMEXClient").AddComponent<PELRIMEXClient>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            Debug.Log("[PELRIMEXClient] Awake 1.0");
            // A later instance overwrites this reference; the earlier one is not destroyed.
            _instance = this;
            DontDestroyOnLoad(gameObject);
            // Turns on the agent's debug mode and exception handler as soon as the object wakes.
            BuglyAgent.ConfigDebugMode(true);
		    BuglyAgent.EnableExceptionHandler();
            Debug.Log("[PELRIMEXClient] Awake 2.0");
        }
        
        void Start()
        {
            Debug.Log("[PELRIMEXClient] Start");
            // GameObject.Find matches only active objects, and "(Clone)" is the suffix Unity gives
            // instantiated copies. Each placeholder found is kept for StartChapter and
            // StartALDELIX, and its UI is hidden.
            if (GameObject.Find("PlaceholderGraphicNovelCharacter(Clone)"))
            {
                PlaceholderGraphicNovelCharacter = GameObject.Find("PlaceholderGraphicNovelCharacter(Clone)").GetComponent<PlaceholderGraphicNovelCharacter>();
                PlaceholderGraphicNovelCharacter.SetUI(false);
            }
            if (GameObject.Find("PlaceholderGraphicNovelLocation(Clone)"))
            {
                PlaceholderGraphicNovelLocation = GameObject.Find("PlaceholderGraphicNovelLocation(Clone)").GetComponent<PlaceholderGraphicNovelLocation>();
                PlaceholderGraphicNovelLocation.SetUI(false);
            }
            if (GameObject.Find("PlaceholderGraphicNovelCharacterFace(Clone)"))
            {
                PlaceholderGraphicNovelCharacterFace = GameObject.Find("PlaceholderGraphicNovelCharacterFace(Clone)").GetComponent<GraphicNovelCharacterFace>();
                PlaceholderGraphicNovelCharacterFace.SetUI(false);
            }
            DestroyObjs();
        }

        /// <summary>
        /// Each reference is searched for only while still null, so values set in the inspector or
        /// found earlier are kept.
        /// </summary>
        private void Init()
        {
            Debug.LogFormat("[PELRIMEXClient] Init Start");

            if (_clientInstaller == null)
            {
                _clientInstaller = FindObjectOfType<ClientInstaller>();
            }
            if (_avgPlatformAdapter == null)
            {
                _avgPlatformAdapter = FindObjectOfType<AVGPlatformAdapter>();
            }

            Debug.LogFormat("[PELRIMEXClient] Init End [_clientInstall != null]:{0}, [_avgPlatformAdapter != null]:{1}", _clientInstaller != null, _avgPlatformAdapter != null);
        }

        // 这个方法目前没有使用
        private MethodInfo GetMethodInfo(object obj, string name)
        {
            System.Type type = obj.GetType();
            MethodInfo[] methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var method in methods)
            {
                if (method.Name == name)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>
        /// Init runs first so the installer is looked up before use. Only the deserializer call is
        /// guarded: a parse error from JToken.Parse is not caught here. A deserializer exception is
        /// logged and yields null, as does a missing deserializer.
        /// </summary>
        private Book CreateBookByJson(string jsonStr)
        {
            Init();
            // 解析json
            JToken jToken = JToken.Parse(jsonStr);

            // 创建Book对象
            Book book = null;

            if (_clientInstaller.bookJsonDeserializer == null)
            {
                Debug.Log("[PELRIMEXClient] >>>_clientInstaller.bookJsonDeserializer is null !!!<<<");
                return book;
            }

            try{
                book = _clientInstaller.bookJsonDeserializer.FromJson(jToken);
                return book;
            }
            catch (System.Exception e)
            {
                Debug.Log("[PELRIMEXClient]  " + e.Message);
                Debug.Log("[PELRIMEXClient]  StackTrace:" + e.StackTrace);
                return book;
            }
        }

        // 插章
        public void StartChapter(string jsonStr)
        {
            Debug.Log("[PELRIMEXClient] StartChapter:" + jsonStr);

            if (PlaceholderGraphicNovelCharacter)
                {
                    PlaceholderGraphicNovelCharacter.SetUI(true);
                }
            if (PlaceholderGraphicNovelLocation)
                {
                    PlaceholderGraphicNovelLocation.SetUI(true);
                }

            
            if (PlaceholderGraphicNovelCharacterFace)
                {
                PlaceholderGraphicNovelCharacterFace.SetUI(true);
                }
            // When Main is already active the chapter starts at once; otherwise the handler below
            // waits for the next scene load.
            if (SceneManager.GetActiveScene().name.Equals("Main"))
            {
                StartCoroutine(DoStartChapter(jsonStr));
            }
            else
            {
                // Declared before the lambda so the closure can read it. It is assigned only after
                // subscribing, and the lambda sees that later value when it runs.
                var async = default(AsyncOperation);

                // Set to null first so the lambda can name itself and unsubscribe, which keeps it
                // from running on later scene loads.
                UnityAction<Scene, LoadSceneMode> onSceneLoadedAction = null;
                onSceneLoadedAction = (scene, mode) =>
                {
                    Debug.Log("async  Main" + async.isDone);
                    SceneManager.sceneLoaded -= onSceneLoadedAction;
                    // Init runs again after the load so the installer and adapter of the new scene
                    // are found if still unset.
                    Init();
                    StartCoroutine(DoStartChapter(jsonStr));
                };
                SceneManager.sceneLoaded += onSceneLoadedAction;
                async = SceneManager.LoadSceneAsync("Main");
            }
        }

        /// <summary>
        /// Starts the coroutine directly, with no placeholder handling and no scene check.
        /// </summary>
        public void DoStartChapterTest(string jsonStr)
        {
            StartCoroutine(DoStartChapter(jsonStr));            
        }

        public void StartNextChapter(string jsonStr)
        {
            Debug.Log("[PELRIMEXClient] StartNextChapter");
            // The in-game UI is hidden only when the installer is already known. StartChapter then
            // follows the same path as for a first chapter.
            if (_clientInstaller != null)
            {
                _clientInstaller.InGameController.HideInGameUI();
            }
            StartChapter(jsonStr);
        }

        // 插章播放功能
        private IEnumerator DoStartChapter(string jsonStr)
        {
            // 等需要删除的对象真正被删除
            yield return null;
            yield return null;
            yield return null;

            Book book = CreateBookByJson(jsonStr);

            if (book == null)
            {
                Debug.Log("[PELRIMEXClient] Create book failed.");
                yield break;
            }

            List<Chapter> chapters = new List<Chapter>(book.Chapters);
            // Only the first chapter is played. The book must hold at least one, since indexing an
            // empty list throws.
            Chapter chapter = chapters[0];

            _clientInstaller.bookStoreController.PELRIMEXStartChapter(chapter);
        }

        // 进入学习单元
        public void StartALDELIX(string jsonStr)
        {
            Debug.Log("[PELRIMEXClient] StartALDELIX 1.0");
            
            // Disables the screen sleep timeout before the unit starts.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (PlaceholderGraphicNovelCharacter)
            {
                PlaceholderGraphicNovelCharacter.SetUI(false);
            }
            if (PlaceholderGraphicNovelLocation)
            {
                PlaceholderGraphicNovelLocation.SetUI(false);
            }
            if (PlaceholderGraphicNovelCharacterFace)
            {
                PlaceholderGraphicNovelCharacterFace.SetUI(false);
            }

            ALDELIX.GameManager.getInstance().GameInit(jsonStr);
            Debug.Log("[PELRIMEXClient] StartALDELIX 2.0");
        }

        //返回娱乐
        public void BackNative()
        {
            Debug.Log("[PELRIMEXClient] BackNative 1.0");
            // Forwards only when getInstance returns an instance that tests true.
            if (ALDELIX.GameManager.getInstance())
            {
                ALDELIX.GameManager.getInstance().EwaluateViewBackNative();
            }
        }


        /// <summary>
        /// 销毁场景中插章播放时会使用到的GameObject
        /// </summary>
        private void DestroyObjs()
        {
            Debug.Log("[PELRIMEXClient] DestroyObjs 1.0");
            // Each object is looked up by name and destroyed only if found, so missing ones are
            // skipped. Destroy takes effect at the end of the frame.
            if (GameObject.Find("UICanvas"))
            {
                Destroy(GameObject.Find("UICanvas").gameObject);
            }
            if (GameObject.Find("Singleton"))
            {
                Destroy(GameObject.Find("Singleton").gameObject);
            }
            if (GameObject.Find("CoroutineRunner"))
            {
                Destroy(GameObject.Find("CoroutineRunner").gameObject);
            }
            if (GameObject.Find("Audio Listener"))
            {
                Destroy(GameObject.Find("Audio Listener").gameObject);
            }
            if (GameObject.Find("FungusManager"))
            {
                Destroy(GameObject.Find("FungusManager").gameObject);
            }
            if (GameObject.Find("AVGPlatform"))
            {
                Destroy(GameObject.Find("AVGPlatform").gameObject);
            }
            if (GameObject.Find("UnityRuntime"))
            {
                Destroy(GameObject.Find("UnityRuntime").gameObject);
            }
            if (GameObject.Find("HTTP Update Delegator"))
            {
                Destroy(GameObject.Find("HTTP Update Delegator").gameObject);
            }
            if (GameObject.Find("DDOLGameObject"))
            {
                Destroy(GameObject.Find("DDOLGameObject").gameObject);
            }
            // After the destroys, unused assets are unloaded and a full garbage collection is
            // forced.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            Debug.Log("[PELRIMEXClient] DestroyObjs 2.0");
        }
    }
}
