/*
 * Builds the chapter reading screen. On init it registers fade animations, routes every assigned
 * button through one OnClick switch keyed by ButtonTag, records where the right-side panel starts,
 * and applies the reader font to all child Text components. Clicks either slide that panel by
 * retargeting a DOTween animation or open another window through UIController. When the direct
 * open returns null, the window's prefab is loaded from an asset bundle and opened in the callback
 * instead. ChapterInfo is shared state that the Return, Save and Review actions read, and
 * auto-play status comes from AutoPlayManager, whose turn-off event undims the bottom buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace ALDELIX
{
    /// <summary>
    /// 阅读页面 承载玩家阅读章节内容的UI。
    /// </summary>
    public class UIReaderPage : UIPage
    {

        #region Enums
        /// <summary>
        /// Tags are only used to route clicks into OnClick; numbering starts at 1 and each
        /// following tag counts up from there.
        /// </summary>
        enum ButtonTag
        {
            Menu_In = 1,
            Menu_Out,
            Phone,
            Book,
            Settings,
            Return,
            Load,
            Save,
            Auto,
            Fastforward,
            Review,
            CloseAuto,
            BuyCV,
        }

        #endregion

        #region Serialized Fields

        /// <summary>
        /// Clicking this calls ActivateRigthMenu(false), which slides the panel back to rawPosition
        /// and swaps in btnMenuOut.
        /// </summary>
        [SerializeField]
        private Button btnMenuIn = null; 		// 显示右侧三项按钮的按钮。

        /// <summary>
        /// Clicking this calls ActivateRigthMenu(true), which slides the panel to x = 0, swaps in
        /// btnMenuIn and rechecks the phone and notebook buttons.
        /// </summary>
        [SerializeField]
        private Button btnMenuOut = null;       // 隐藏右侧三项按钮的按钮。

        [SerializeField]
        private Button btnPhone = null;			// “电话”按钮。

        [SerializeField]
        private Button btnBook = null;			// “笔记本”按钮。

        [SerializeField]
        private Button btnSettings = null;		// “设置”按钮。

        [SerializeField]
        private Button btnReturn = null;		// “返回”按钮。

        [SerializeField]
        private Button btnLoad = null;			// “读取”按钮。

        [SerializeField]
        private Button btnSave = null;			// “保存”按钮。

        [SerializeField]
        private Button btnAuto = null;          // “自动”按钮。

        [SerializeField]
        private Button btnFastforward = null;   // “快进”按钮。

        [SerializeField]
        private Button btnReview = null;        // “回顾”按钮。

        [SerializeField]
        private Button btnCloseAuto = null;        // 关闭“自动对话”的按钮。

        [SerializeField]
        private Button btnBuyCV = null;        // 购买配音包按钮。

        /// <summary>
        /// Tween on the right-side panel; its RectTransform position at init becomes rawPosition,
        /// and its end value is rewritten on every toggle.
        /// </summary>
        [SerializeField]
        private DOTweenAnimation doTweenAnimation = null;

        /// <summary>
        /// May be left unassigned: it is paused through a null-conditional call on each toggle, and
        /// it is exposed read-only through DtMenuOut.
        /// </summary>
        [SerializeField]
        private DOTweenAnimation dtMenuOut = null;

        /// <summary>
        /// Alpha is dropped to 0.15 while auto-play runs and set back to 1 by OnAutoPlayTurnOff.
        /// </summary>
        [SerializeField]
        private CanvasGroup cgBottomButtons = null;

        #endregion

        /// <summary>
        /// Backing field, written only through the ChapterInfo setter.
        /// </summary>
        private Chapter  _chapter;

        private Vector3 rawPosition;        // 展开三项按钮的原始坐标

        /// <summary>
        /// 当前章节信息
        /// </summary>
        /// <value>The chapter info.</value>
        public Chapter ChapterInfo
        {
            get
            {
                return _chapter;
            }
            // The value must not be null, because its chapterId is copied into CommonData.chaperId
            // on every assignment.
            set
            {
                _chapter = value;
                CommonData.chaperId = value.chapterId;
            }
        }

        public DOTweenAnimation DtMenuOut
        {
            get
            {
                return dtMenuOut;
            }
        }

        private UIMainPage mainPage;
        /// <summary>
        /// Lazily finds the UIMainPage registered in UIController.PageDict and caches it once
        /// found; it returns null while no such page is registered, so callers check before use.
        /// </summary>
        private UIMainPage MainPage 
        {
            get
            {
                if (mainPage == null)
                {
                    UIPage uipage = null;
                    if (UIController.Instance.PageDict.TryGetValue(typeof(UIMainPage), out uipage))
                    {
                        mainPage = uipage as UIMainPage;
                    }
                }
                return mainPage;
            }
        }

        #region UIPage

        /// <summary>
        /// 执行UI页面的初始化。
        /// </summary>
        protected override void InitPage(object args = null)
        {
            // 向一个页面的淡入效果的动画数组（在父类中声明）中添加动画。
            CanvasGroup canvasGroup = this.GetOrAddComponent<CanvasGroup>(string.Empty);
            // Both fades take 0.375 seconds on the same CanvasGroup, one going from alpha 0 to 1
            // and the other from 1 back to 0.
            var openUIAni = new FadeInOutAnimation(canvasGroup, 0, 1, 0.375f);
            var closeUIAni = new FadeInOutAnimation(canvasGroup, 1, 0, 0.375f);
            OpenAnimation.Add(openUIAni);
            CloseAnimation.Add(closeUIAni);

            InitButtons();

            //记录右侧按钮初始值
            rawPosition = doTweenAnimation.GetComponent<RectTransform>().anchoredPosition3D;

            // 每当这个页面打开后执行此方法，将UIReaderPage.AfterOpenEvent方法加到 awake after执行链的最后
            AfterOpen.AddListener (AfterOpenEvent);

			// 免切换字体：加载特定阅读器字体optimized
			Font originFont = Resources.Load<Font>("Fonts/optimized");
			// If Resources has no such font, it is loaded from an asset bundle and applied in the
			// callback, so texts keep their prefab font until the bundle arrives.
			if (originFont == null){
				Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (Bundle bundle) =>{
					originFont = bundle.LoadAsset<Font>("optimized");
					var componentsInChildren = transform.GetComponentsInChildren<Text> ();
					foreach (var child in componentsInChildren) {
						child.font = originFont;
					}				
				}, null, false);
			}else{
				var componentsInChildren = transform.GetComponentsInChildren<Text> ();
				foreach (var child in componentsInChildren) {
					child.font = originFont;
				}
			}

            // Phone and notebook buttons follow the main page's rules; without a main page they
            // keep whatever active state the prefab gave them.
            if(MainPage != null){
                btnPhone.gameObject.SetActive (MainPage.NeedToActivatePhoneButton());
                btnBook.gameObject.SetActive (MainPage.NeedToActivateDiaryButton());
            }
        }

        /// <summary>
        /// Swaps the two toggle buttons and tweens the panel. Passing true moves it in to x = 0,
        /// and passing false moves it back to the recorded start.
        /// </summary>
        private void ActivateRigthMenu(bool active)
        {
            btnMenuIn.gameObject.SetActive(active);
            btnMenuOut.gameObject.SetActive(!active);
            // Only x changes: with rawPosition (300, -50, 0), active targets (0, -50, 0) and
            // inactive targets (300, -50, 0).
            doTweenAnimation.endValueV3 = !active ? rawPosition : (new Vector3(0,rawPosition.y,rawPosition.z));
            // The tween is rebuilt so the end value just written is the one DOPlay animates
            // toward.
            doTweenAnimation.CreateTween();						//重新构建动画
            doTweenAnimation.DOPlay();
            // The menu-out animation is paused and btnMenuOut's image is set to plain white on
            // every toggle, in either direction.
            dtMenuOut?.DOPause();
            btnMenuOut.GetComponent<Image>().color = Color.white;
            if (active)
            {
                CheckAndSetRightButtons();
            }
        }

        /// <summary>
        /// 检查右边电话按钮和笔记按钮的状态并变更
        /// </summary>
        public void CheckAndSetRightButtons()
        {
            // Only turns buttons on. A button that is already active is never switched off here,
            // and nothing changes while MainPage is null.
            if (!btnPhone.gameObject.activeSelf && MainPage != null)
            {
                btnPhone.gameObject.SetActive(MainPage.NeedToActivatePhoneButton());
            }

            if (!btnBook.gameObject.activeSelf && MainPage != null)
            {
                btnBook.gameObject.SetActive (MainPage.NeedToActivateDiaryButton());
            }
        }

        /// <summary>
        /// Runs after each open. It snaps the panel to rawPosition with no tween and resets the
        /// toggle pair, so every visit starts with btnMenuOut showing and auto-play off.
        /// </summary>
        private void AfterOpenEvent()
        {
            doTweenAnimation.GetComponent<RectTransform>().anchoredPosition3D = rawPosition;
            btnMenuIn.gameObject.SetActive(false);
            btnMenuOut.gameObject.SetActive(true);
            //进入一个新的面页关闭自动播放功能
            COMSingleton<AutoPlayManager>.Instance.TurnOff();
        }

        #region UI 组件初始化。

        /// <summary>
        /// Each listener is added only if its button is assigned, and each lambda passes a fixed
        /// tag into OnClick.
        /// </summary>
        private void InitButtons()
        {
            if (btnMenuIn)
                btnMenuIn.onClick.AddListener(() => { OnClick(ButtonTag.Menu_In); });

            if (btnMenuOut)
                btnMenuOut.onClick.AddListener(() => { OnClick(ButtonTag.Menu_Out); });

            if (btnPhone)
                btnPhone.onClick.AddListener(() => { OnClick(ButtonTag.Phone); });

            // 是否显示红点
            var redPointImg = btnPhone.transform.GetComponentByPath<Image>("red");
            // The red dot, a child named "red" under the phone button, is shown when either
            // PhoneCallDataManager or WXFManager reports one and hidden only when both report
            // none.
            if (!COMSingleton<PhoneCallDataManager>.Instance.ShowRed () && !WXFManager.getInstance ().ShowRed ()) {
				redPointImg.enabled = false;
			} else {
				redPointImg.enabled = true;
			}

            if (btnBook)
                btnBook.onClick.AddListener(() => { OnClick(ButtonTag.Book); });

            if (btnSettings)
                btnSettings.onClick.AddListener(() => { OnClick(ButtonTag.Settings); });

            if (btnReturn)
                btnReturn.onClick.AddListener(() => { OnClick(ButtonTag.Return); });

            if (btnLoad)
                btnLoad.onClick.AddListener(() => { OnClick(ButtonTag.Load); });

            if (btnSave)
                btnSave.onClick.AddListener(() => { OnClick(ButtonTag.Save); });

            if (btnAuto)
                btnAuto.onClick.AddListener(() => { OnClick(ButtonTag.Auto); });

            if (btnFastforward)
                btnFastforward.onClick.AddListener(() => { OnClick(ButtonTag.Fastforward); });

            if (btnReview)
                btnReview.onClick.AddListener(() => { OnClick(ButtonTag.Review); });

            if (btnCloseAuto)
                btnCloseAuto.onClick.AddListener(() => { OnClick(ButtonTag.CloseAuto); });

            if (btnBuyCV)
                btnBuyCV.onClick.AddListener(() => { OnClick(ButtonTag.BuyCV); });

            //宽屏适配
            float ratio = (float)Screen.width / Screen.height;
            // Wide-screen check: 2436 × 1125 gives about 2.17 and the bottom buttons are adjusted,
            // while 1920 × 1080 gives about 1.78 and they are left as they are.
            if (ratio > 1.8f)
            {
                ChangeButtonForIphoneX(btnLoad);
                ChangeButtonForIphoneX(btnSave);
                ChangeButtonForIphoneX(btnAuto);
                ChangeButtonForIphoneX(btnFastforward);
                ChangeButtonForIphoneX(btnReview);
            }

        }

        /// <summary>
        /// Keeps the button's width but sets its height to 53, and moves its child "Text" to y =
        /// 11; an unassigned button is skipped.
        /// </summary>
        private void ChangeButtonForIphoneX(Button button)
        {
            if (button != null)
            {
                var preSize = button.GetComponent<RectTransform>().sizeDelta;
                button.GetComponent<RectTransform>().sizeDelta = new Vector2(preSize.x, 53);
                RectTransform text = button.gameObject.GetComponentByPath<RectTransform>("Text");
                text.anchoredPosition = new Vector2(text.anchoredPosition.x, 11);
            }
        }

        #endregion

        #region UI按钮触发的事件。

        /// <summary>
        /// Window cases share one pattern: open by prefab path, and if that returns null, load the
        /// matching bundle and open the loaded prefab inside the callback.
        /// </summary>
        private void OnClick(ButtonTag tag)
        {
            switch (tag)
            {
                case ButtonTag.Menu_In:
                    ActivateRigthMenu(false);
                    break;

                case ButtonTag.Menu_Out:
                    ActivateRigthMenu(true);
                    break;

                case ButtonTag.Phone:
                    UIPhoneWindow uiPhoneWindow = UIController.Instance.OpenWindow<UIPhoneWindow>(PrefabPath.UI_Phone_Window);
                    if(uiPhoneWindow == null){
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Phone_WindowAB, (Bundle bundle) =>{
                            GameObject objPrefab = bundle.LoadAsset<GameObject>("UIPhoneWindow");
                            UIController.Instance.OpenWindow<UIPhoneWindow>(objPrefab);
                        });
                    }
                    break;

                case ButtonTag.Book:
                    UINotebook _uiNotebook = UIController.Instance.OpenWindow<UINotebook>(PrefabPath.UI_Notebook_Main);
                    if(_uiNotebook == null){
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Notebook_MainAB, (Bundle bundle) =>{
                            GameObject objPrefab = bundle.LoadAsset<GameObject>("UINotebook");
                            UIController.Instance.OpenWindow<UINotebook>(objPrefab);
                        });
                    }
                    break;

                case ButtonTag.Settings:
                    UISettingWindow uiSettingWindow = UIController.Instance.OpenWindow<UISettingWindow>(PrefabPath.UI_Setting_Window);
                    if(uiSettingWindow == null){
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Setting_WindowAB, (Bundle bundle) =>{
                            GameObject objPrefab = bundle.LoadAsset<GameObject>("UISettingWindow");
                            UIController.Instance.OpenWindow<UISettingWindow>(objPrefab);
                        });
                    }		
                    break;

                case ButtonTag.Return:
                    StartCoroutine(OnClickReturnButton());
                    break;

                case ButtonTag.Load:
                    // The static Type is set before opening so the shared save-file window comes
                    // up in load mode; the save path sets SAVE the same way.
                    UISaveFile.Type = UISaveFile.OpenWindowType.LOAD;
                    UISaveFile _saveFile = UIController.Instance.OpenWindow<UISaveFile>(PrefabPath.UI_Save_File);
                    if(_saveFile == null){
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Save_FileAB, (Bundle bundle) =>{
                            GameObject objPrefab = bundle.LoadAsset<GameObject>("UIStorySaveFile");
                            UIController.Instance.OpenWindow<UISaveFile>(objPrefab);
                        });						
                    }
                   
                    break;

                case ButtonTag.Save:
                    StartCoroutine(OnClickSaveButton());
                    break;

                case ButtonTag.Auto:
                    OnClickAutoButton();
                    break;

                case ButtonTag.Fastforward:
                    // The same yes/no prompt is configured in both branches. On the bundle path
                    // this happens inside the callback, once the popup exists, and Yes calls
                    // PlayerManager.FastForward.
                    UIGenericPopup popup = UIController.Instance.OpenPopup<UIGenericPopup>(PrefabPath.UI_Generic_Popup, null, null, null);
                    if(popup == null){
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Generic_PopupAB, (Bundle bundle) =>{
                            GameObject objPrefab = bundle.LoadAsset<GameObject>("UIGenericPopup");
                            popup = UIController.Instance.OpenPopup<UIGenericPopup>(objPrefab, null, null, null);
                            popup.PopupMode = UIGenericPopup.Mode.YesOrNo;
                            popup.SetTitleAndContent(string.Empty, "是否快进到下一个选项？");

                            popup.SetYesButtonAction(() =>
                            {
                                COMSingleton<PlayerManager>.Instance.FastForward();
                            });
                        });
                    }else
                    {
                        popup.PopupMode = UIGenericPopup.Mode.YesOrNo;
                        popup.SetTitleAndContent(string.Empty, "是否快进到下一个选项？");

                        popup.SetYesButtonAction(() =>
                        {
                            COMSingleton<PlayerManager>.Instance.FastForward();
                        });
                    }
                    break;

                case ButtonTag.Review:
                    // The review window is given the current chapter's id and title in both
                    // branches, so ChapterInfo must already be set when Review is clicked.
                    UIStoryReviewWindow uiStoryReviewWindow = UIController.Instance.OpenWindow<UIStoryReviewWindow>(PrefabPath.UI_Story_Review_Window);
                    if(uiStoryReviewWindow == null){
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Story_Review_WindowAB, (Bundle bundle) =>{
                            GameObject objPrefab = bundle.LoadAsset<GameObject>("UIStoryReviewWindow");
                            UIController.Instance.OpenWindow<UIStoryReviewWindow>(objPrefab).SetChapterInfo(ChapterInfo.id, ChapterInfo.title);
                        });
                    }else{
                        uiStoryReviewWindow.SetChapterInfo(ChapterInfo.id, ChapterInfo.title);
                    }
                    break;

                case ButtonTag.CloseAuto:
                    COMSingleton<AutoPlayManager>.Instance.TurnOff();
                    break;


                case ButtonTag.BuyCV:
                    OnClickBuyCVButton();
                    break;
            }
        }

        /// <summary>
        /// Called from outside this page as well as after a purchase; it does nothing when the
        /// button is unassigned.
        /// </summary>
        public void SetBuyCVButtonActive(bool active)
        {
            if (btnBuyCV == null)
                return;
            btnBuyCV.gameObject.SetActive(active);
        }

        private void OnClickBuyCVButton()
        {
            // The same 80 is used both in the confirmation text and as the amount passed to
            // BuyDataForNative.
            int dataCount = 80;
            string dataStr = string.Format("购买配音包后解锁全部配音需花费{0}星钻", dataCount);
            // On success the player is marked as having paid for dubbing, the player info is
            // recorded, and the buy button is hidden. The failure callback is null, so this page
            // does not react to a failed purchase.
            GameManager.getInstance().BuyDataForNative(dataStr, 0, dataCount,
            (string obj) => {
                 PlayerInfo pi = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo();
                 pi.dubPayed = true;
                 COMSingleton<PlayerInfoController>.Instance.RecordPlayerInfo(null);
                 SetBuyCVButtonActive(false);
            },
            (System.Action<string>)null);
        }



        /// <summary>
        /// Toggles auto-play. Turning it on dims the bottom buttons, shows the close button,
        /// subscribes OnAutoPlayTurnOff, and then flags the first active DialogInput so the current
        /// line advances at once.
        /// </summary>
        private void OnClickAutoButton()
        {
            if (COMSingleton<AutoPlayManager>.Instance.IsOn)
            {
                COMSingleton<AutoPlayManager>.Instance.TurnOff();
            }
            else
            {
                cgBottomButtons.alpha = 0.15f;
                btnCloseAuto.gameObject.SetActive(true);
                COMSingleton<AutoPlayManager>.Instance.TurnOn(false);
                COMSingleton<AutoPlayManager>.Instance.EventAutoPlayTurnOff += OnAutoPlayTurnOff;

                var allInputs = FindObjectsOfType<Fungus.DialogInput>();
                if (allInputs != null)
                {
                    for (int i = 0; i < allInputs.Length; i++)
                    {
                        if (allInputs[i].gameObject.activeSelf)
                        {
                            allInputs[i].SetNextLineFlag();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself, so each turn-on is matched by at most one run of this handler, and
        /// then restores the bottom buttons and hides the close button.
        /// </summary>
        private void OnAutoPlayTurnOff()
        {
            COMSingleton<AutoPlayManager>.Instance.EventAutoPlayTurnOff -= OnAutoPlayTurnOff;
            cgBottomButtons.alpha = 1;
            btnCloseAuto.gameObject.SetActive(false);
        }

        /// <summary>
        /// Leaves the reader. It saves at the chapter, stops auto-play and all audio, starts the UI
        /// music, and stalls the flowchart. It then captures a screenshot for the chapter-start
        /// save point and waits before returning to the previous page.
        /// </summary>
        private IEnumerator OnClickReturnButton()
        {
            COMSingleton<SaveManager>.Instance.Save(ChapterInfo.chapterId, 0, true);

            COMSingleton<AutoPlayManager>.Instance.TurnOff();
            COMSingleton<AudioSourceController>.Instance.StopAll();
            COMSingleton<AudioSourceController>.Instance.PlayUIBgMusic();

            if (COMSingleton<PlayerManager>.Instance.PlayFlowchart != null)
            {
                // A very large step pause keeps the flowchart from stepping on while the
                // screenshot and page change happen.
                COMSingleton<PlayerManager>.Instance.PlayFlowchart.StepPause = 10000000;
            }

            //保存章节开始存档 直接覆盖  截图保存
            string savePointKey = "JXBHEADER" + '_' + "0";

            // The directory is joined directly with the key and ".png", so GetSavePointPath must
            // return a path that already ends in a separator.
            string path = COMSingleton<SaveManager>.Instance.GetSavePointPath(savePointKey);
            string fullPath = path + savePointKey + ".png";
            COMSingleton<SaveManager>.Instance.CaptureScreen(fullPath);

            // Half a second passes between requesting the capture and leaving the page, so the
            // reader screen is still showing during that time.
            yield return new WaitForSeconds(0.5f);

            Fungus.CameraManager cameraManager = Fungus.FungusManager.Instance.CameraManager;
            if (cameraManager != null)
            {
                // Clearing the fade texture keeps a reader fade from carrying over to the page
                // shown next.
                cameraManager.ScreenFadeTexture = null;
            }
            
            UIController.Instance.BackToLastPage();
        }


        /// <summary>
        /// Captures the screen, waits half a second, then opens the save-file window in SAVE mode
        /// and hands it this page's ChapterInfo on either open path.
        /// </summary>
        private IEnumerator OnClickSaveButton()
        {
            COMSingleton<SaveManager>.Instance.CaptureScreen(null);
            yield return new WaitForSeconds(0.5f);
            UISaveFile.Type = UISaveFile.OpenWindowType.SAVE;
            UISaveFile saveFile = UIController.Instance.OpenWindow<UISaveFile>(PrefabPath.UI_Save_File);
            if(saveFile == null){
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Save_FileAB, (Bundle bundle) =>{
                GameObject objPrefab = bundle.LoadAsset<GameObject>("UIStorySaveFile");
                    UIController.Instance.OpenWindow<UISaveFile>(objPrefab).ChapterInfo = this.ChapterInfo;
                });				

            }else
            {
                saveFile.ChapterInfo = this.ChapterInfo;
            }
        }

        #endregion

        #endregion
    }
}
