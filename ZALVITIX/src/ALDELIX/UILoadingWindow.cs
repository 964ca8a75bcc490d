/*
 * A loading screen kept as a single scene instance, whose slider and percentage label are driven
 * by coroutines that share sliderValue. A scene change calls LoadSceneBefore to creep the bar up
 * to maxPropress, then LoadSceneBegin with the running AsyncOperation to add its progress once,
 * then LoadSceneEnd to finish the bar, hide the screen and run the callback. LoadSceneNotFound
 * instead reveals the loadText children one by one before asking AssetBundleTool to load the
 * scene. Init resets the flags and the value and hides the object, both on Awake and on
 * completion.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace ALDELIX
{
    //加载界面单例
    public class UILoadingWindow : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; getInstance falls back to a scene search only while it is still null.
        /// </summary>
        private static UILoadingWindow instance;

        //当前界面UI数值保存
        private float sliderValue = 0;

        private bool isLoadSceneBefore = false;//正在加载区分
        private bool isLoadScene = false;

        private Slider slider = null;
        private Text progress = null;
        private Transform loadText = null;
        private float maxPropress = 0.3f;

        public static UILoadingWindow getInstance()
        {
            if (instance == null)
            {
                // FindObjectOfType returns null when no such component exists in the loaded
                // scenes, so callers can get null here.
                instance = FindObjectOfType(typeof(UILoadingWindow)) as UILoadingWindow; //查询当前场景中对应的物体
            }
            return instance;
        }
        
        void Awake()
        {
            instance = null;
            instance = gameObject.GetComponent<UILoadingWindow>();
            sliderValue = 0;

            slider = this.GetComponentByPath<Slider>("bg/Slider");
            progress = this.GetComponentByPath<Text>("bg/Slider/HandleSlideArea/Handle/progress");
            loadText = this.GetComponentByPath<Transform>("bg/loadText");

            // Init hides the object right after caching its children, so the screen stays
            // invisible until one of the public load methods activates it.
            Init();
        }

        //初始化当前界面的数据 将其参数值设置为0 
        private void Init()
        {
            sliderValue = 0;
            isLoadSceneBefore = false;
            isLoadScene = false;
            SetSliderProgress();
            gameObject.SetActive(false);
            StopAllCoroutines();
        }

        private void SetSliderProgress()
        {
            slider.value = sliderValue;
            // The percentage is floored, e.g. a value of 0.305 shows as 30%.
            string sShow = Mathf.Floor(sliderValue * 100) + "%";
            progress.text = sShow;
        }


        public void LoadSceneNotFound(string sceneName, bool isMain = false, UnityAction succse = null)
        {
            // Stops any bar coroutine still running, so it cannot keep changing sliderValue while
            // the text mode is shown.
            StopAllCoroutines();
            LoadSceneProgress(false);
            gameObject.SetActive(true);
            StartCoroutine(LoadSceneNotFountIE(sceneName, isMain, succse));
        }

        //显示进度条
        private void LoadSceneProgress(bool bProgress = true)
        {
            if (bProgress)//进度条显示  文字不显示
            {
                slider.gameObject.SetActive(true);
                loadText.gameObject.SetActive(false);
            }
            else //进度条隐藏 文字显示
            {
                slider.gameObject.SetActive(false);
                loadText.gameObject.SetActive(true);
            }
        }
        
        /// <summary>
        /// Each second one more child of loadText is shown. After the last one, it waits 2 seconds,
        /// hides them all and starts the scene load. With 3 children they appear at 1, 2 and 3
        /// seconds, and the load starts at about 5 seconds.
        /// </summary>
        private IEnumerator LoadSceneNotFountIE(string sceneName, bool isMain = false, UnityAction succse = null)
        {
            int iChild = 0;
            bool bLoad = true;
            
            while (bLoad)
            {
                yield return new WaitForSeconds(1);
                
                // Index 0 is read before the count is checked, so loadText needs at least one
                // child.
                loadText.GetChild(iChild).gameObject.SetActive(true);
                iChild++;
                if (iChild >= loadText.childCount)
                {
                    bLoad = false;
                    yield return new WaitForSeconds(2);
                    for (int i = 0; i < loadText.childCount; i++)
                    {
                        loadText.GetChild(i).gameObject.SetActive(false);
                    }
                    Singleton<AssetBundleTool>.Instance.LoadScene(sceneName, null, isMain, succse);
                }
            }
        }

        //场景切换的倒计时
        public void LoadSceneBefore()
        {
            // Clears earlier coroutines first; two progress loops would otherwise both add to
            // sliderValue.
            StopAllCoroutines();
            LoadSceneProgress(true);
            gameObject.SetActive(true);
            isLoadSceneBefore = true;
            StartCoroutine(LoadSceneBeforeIE());
        }

        /// <summary>
        /// Adds 0.01 per frame, reaching maxPropress (0.3) after about 30 frames, unless
        /// LoadSceneBegin clears isLoadSceneBefore first.
        /// </summary>
        private IEnumerator LoadSceneBeforeIE()
        {
            while (isLoadSceneBefore)
            {
                yield return new WaitForEndOfFrame();
                sliderValue += 0.01f;
                SetSliderProgress();
                if (sliderValue >= maxPropress)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Clearing isLoadSceneBefore ends the LoadSceneBeforeIE loop at its next check; async is
        /// only passed on to the coroutine.
        /// </summary>
        public void LoadSceneBegin(ref AsyncOperation async)
        {
            isLoadScene = true;
            isLoadSceneBefore = false;
            StartCoroutine(LoadSceneIE(async));
        }

        //场景切换的进度条
        private IEnumerator LoadSceneIE(AsyncOperation async)
        {
            if (isLoadScene)
            {
                yield return new WaitForEndOfFrame();
                Debug.Log("async1111===" + async.progress);
                if (sliderValue > 0)
                {
                    sliderValue += async.progress * 0.8f;
                }
                else
                {
                    sliderValue += async.progress;
                }
                SetSliderProgress();
            }
        }

        public void LoadSceneEnd(UnityAction succse = null)
        {
            StartCoroutine(LoadSceneEndIE(succse));
        }


        /// <summary>
        /// Each frame adds 0.01 until the value reaches 0.99, then waits while TextInfoManager
        /// still reports IsLoadData. Then it snaps to 1, resets through Init and runs the callback.
        /// From 0.7 this takes about 29 frames plus any data wait.
        /// </summary>
        private IEnumerator LoadSceneEndIE(UnityAction succse = null)
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (sliderValue >= 0.99f && !COMSingleton<TextInfoManager>.Instance.IsLoadData)
                {
                    sliderValue = 1;
                    SetSliderProgress();
                    Init();
                    if (succse != null)
                    {
                        succse();
                    }

                    yield break;

                }
                else if (sliderValue < 0.99f)
                {
                    sliderValue += 0.01f;
                    SetSliderProgress();
                }

            }
        }
    }
}
