/*
 * Drives the main menu page. InitPage subscribes to coin and diamond events, wires each button to
 * BtnOnClick through a BtnTag, loads the cat sprite sets and the save points, and reports the
 * chapter start when statistics exist. OnEnable repeats the visibility checks that InitBtn makes
 * once, so the phone red dot and the phone, notebook and voice-pack buttons follow data that
 * changed while the page was hidden. Most clicks open another page or window from a prefab path
 * and, when that returns null, from an asset bundle instead. The cat area runs coroutines that
 * share catBeginAni, _catFolderId and bDiaShow: an idle loop, a random animation on click, and a
 * typed-out speech bubble.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Fungus;


namespace ALDELIX
{
    /// <summary>
    /// Nearly every field is assigned in InitBtn or LoadCatSprite, so the handlers and coroutines
    /// below assume InitPage has already run.
    /// </summary>
    public class UIMainPage : UIPage
    {
        private Text coinText;
        private Text diamondText;
        private Image catPartent;
        private Image cat;
        private Transform dialog;
        private Text desc;
        private Image right_startRed;
        /// <summary>
        /// Holds one frame array per atlas that loaded, in the order they were added. Frame 0 goes
        /// on catPartent and frames 1 onward cycle on cat. Sets from bundles are appended inside
        /// the bundle callback, so their position depends on when that callback runs, not on their
        /// place in catSpritePath.
        /// </summary>
        private List<Sprite[]> catSprites;
        /// <summary>
        /// Index of the set used by the idle loop. Nothing in this class changes it, so the idle
        /// loop always uses the first set that was added.
        /// </summary>
        private int _catFolderId = 0;
        /// <summary>
        /// True while the idle loop should keep running. OnCat clears it, which makes CatBeginAni
        /// hand over to CatOtherAni, and CatOtherAni sets it again after its single pass.
        /// </summary>
        private bool catBeginAni = true;
        /// <summary>
        /// True while CatdialogAni runs, so clicking during a bubble does not start a second one.
        /// </summary>
        private bool bDiaShow = false;
        private string[] catSays;
        /// <summary>
        /// Each name is used twice to build the Resources path folder/name, and in lowercase as the
        /// asset name inside a bundle.
        /// </summary>
        private string[] catSpritePath = 
        {
            "xiaobai_blink","xiaobai_laugh","xiaobai_smile",
        };
        /// <summary>
        /// Voice-pack entry in the left list. It is hidden once dubPayed is set, or while the
        /// player's chapter is at or below CommonData.OpenCVChapterId.
        /// </summary>
        private Transform readTrans;
        private Button phoneButton;
        private Button diaryButton;
        //使用到的枚举
        enum BtnTag
        {
            /// <summary>
            /// Values start at 1. Each value names a button by list and slot, as wired in InitBtn,
            /// and BtnOnClick switches on it.
            /// </summary>
            BTN_LOWER_START = 1,    //开始阅读
            BTN_LOWER_LAST,    //最近阅读
            BTN_LOWER_CHOICE,         //选择章节
            /// <summary>
            /// The RIGHT values open the phone, notebook and settings windows, the TOP values open
            /// the coin and diamond top-up windows, and LEFT_START buys the voice pack.
            /// </summary>
            BTN_RIGHT_START,
            BTN_RIGHT_LAST,
            BTN_RIGHT_CHOICE,
            BTN_TOP_START,
            BTN_TOP_LAST,
            BTN_LEFT_START,
        };
        public UIMainPage() { 
        
        }
        protected override void InitPage(object args = null)
        {
            // Both handlers write to coinText and diamondText, which InitBtn assigns just after
            // this. The handlers only run when an event is dispatched.
            Singleton<EventDispatcher>.Instance.AddListener<BaseEventArgs>(EnumEventType.EventTypeReCoin, ReCoinEventBack);
            Singleton<EventDispatcher>.Instance.AddListener<BaseEventArgs>(EnumEventType.EventTypeReDiamond, ReDiamondEventBack);
            InitBtn();
            // Must follow InitBtn, because the animation it may start uses catPartent and cat,
            // which InitBtn looks up.
            LoadCatSprite();
            COMSingleton<SaveManager>.Instance.LoadAllSavePoints();

            // The statistics instance may be absent, hence the null check. When present, it is
            // given the current book id as a chapter start.
            var statistics = PELRIMEX.PELRIMEXStatistics.Instance;
            if (statistics != null)
            {
                statistics.OnChapterStarted(CommonData.GetBookId());
            }
        }

        /// <summary>
        /// Runs every time the page object is enabled and repeats the checks from InitBtn. Each
        /// reference is null-checked because it stays null until InitBtn assigns it.
        /// </summary>
        private void OnEnable()
        {
            // The red dot is shown when either the phone call data or WXFManager reports it. It is
            // hidden only when both return false.
            if (right_startRed != null)
            {
                //手机红点
                if (!COMSingleton<PhoneCallDataManager>.Instance.ShowRed() && !WXFManager.getInstance().ShowRed())
                {
                    right_startRed.enabled = false;
                }
                else
                {
                    right_startRed.enabled = true;
                }
            }

            //CV按钮
            CheckAndSetCVButtonActive();

            if (phoneButton != null)
            {
                phoneButton.gameObject.SetActive(NeedToActivatePhoneButton());
            }

            if (diaryButton != null)
            {
                diaryButton.gameObject.SetActive(NeedToActivateDiaryButton());
            }
        }

        /// <summary>
        /// Hides the voice entry when the pack is already paid or the chapter has not passed the
        /// limit. For example, with OpenCVChapterId 3, chapter 3 hides it and chapter 4 shows it
        /// unless dubPayed is set.
        /// </summary>
        private void CheckAndSetCVButtonActive()
        {
            if(readTrans != null)
            {
                PlayerInfo playerInfo = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo();
                int chapterId = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo().playerChapter.chapterId;
                if (playerInfo.dubPayed || chapterId <= CommonData.OpenCVChapterId)
                {
                    readTrans.gameObject.SetActive(false);
                }
                else
                {
                    readTrans.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 检查手机按钮是否需要显示
        /// </summary>
        public bool NeedToActivatePhoneButton()
        {
            // The phone entry is shown as soon as any of four sources has content. They are
            // checked in order: mail, WeChat contacts, call records, then player comments, and the
            // first hit returns true.
            MailJson mailJson = MailManager.getInstance().GetMailJson();
            if (mailJson != null)
            {
                // && binds tighter than ||, so this reads as "received mail non-empty, or sent
                // mail non-empty". A null list only makes its own side false.
                if (mailJson.receiveMail != null
                    && mailJson.receiveMail.Count != 0 || (mailJson.sendMail != null
                    && mailJson.sendMail.Count != 0))
                {
                    return true;
                }
            }
            //微信
            if (COMSingleton<WechatManager>.Instance.GetContactMsgMapCount() > 0)
            {
                return true;
            }
            //电话
            PhoneCallRecords records = COMSingleton<PhoneCallDataManager>.Instance.Records;
            // A null Records object counts the same as an empty dictionary.
            if (records != null && records.DataDict.Count > 0)
            {
                return true;
            }
            //玩家评论
            if (WXFManager.getInstance().GetOpen())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 刷新或检查笔记本玩法是否有数据
        /// </summary>
        public bool NeedToActivateDiaryButton()
        {
            // Each notebook key is read from the player's note variables first, and from
            // PlayerPrefs only when that returns null. The music and date keys hold JSON strings
            // that count as data unless empty or exactly "{}". The girlfriend and glasshouse keys
            // hold ints that count when above 0.
            object temp = COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable("notebook_music");
            string json = null;
            if (temp == null)
            {
                // Defaulting to "{}" makes a missing pref count as no data.
                json = PlayerPrefs.GetString("notebook_music", "{}");
            }
            else
            {
                json = (string)temp;
            }
            if (!string.IsNullOrEmpty(json) && !json.Equals("{}"))
            {
                return true;
            }

            temp = COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable("notebook_date");
            json = null;
            if (temp == null)
            {
                json = PlayerPrefs.GetString("notebook_date", "{}");
            }
            else
            {
                json = (string)temp;
            }
            if (!string.IsNullOrEmpty(json) && !json.Equals("{}"))
            {
                return true;
            }


            temp = COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable("notebook_girlfriend");
            // For the int keys, only a value above 0 counts; 0 or a negative value falls through
            // to the next key.
            int state = 0;
            if (temp == null)
            {
                state = PlayerPrefs.GetInt("notebook_girlfriend", 0);
            }
            else
            {
                state = (int)temp;
            }
            if (state > 0)
            {
                return true;
            }

            temp = COMSingleton<PlayerInfoController>.Instance.LoadNoteVariable("notebook_glasshouse");
            state = 0;
            if (temp == null)
            {
                state = PlayerPrefs.GetInt("notebook_glasshouse", 0);
            }
            else
            {
                state = (int)temp;
            }
            if (state > 0)
            {
                return true;
            }
            // Reached only when all four keys are empty or zero.
            return false; 
        }

        /// <summary>
        /// Looks up every child control by a path relative to this page and attaches one closure
        /// per button. A missing button is simply skipped, but right_startRed, readTrans, coinText
        /// and diamondText are used without a null check, so those paths must exist in the prefab.
        /// </summary>
        private void InitBtn()
        {
            Button phoneBtn = this.GetComponentByPath<Button>("LowerBtnList/StartRead");
            if (phoneBtn != null)
            {
                phoneBtn.onClick.AddListener(()=> { BtnOnClick(BtnTag.BTN_LOWER_START); });
            }
            Button phoneBtn2 = this.GetComponentByPath<Button>("LowerBtnList/LastRead");
            if (phoneBtn2 != null)
            {
                phoneBtn2.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_LOWER_LAST); });
            }

            Button chooserChapter = this.GetComponentByPath<Button>("LowerBtnList/ChoiceRead");
            if (chooserChapter != null)
            {
                chooserChapter.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_LOWER_CHOICE); });
            }

            phoneButton = this.GetComponentByPath<Button>("RightBtnList/StartRead");
            // The red dot is a child of the phone button, and its starting state is set here by
            // the same rule OnEnable uses.
            right_startRed = this.GetComponentByPath<Image>("RightBtnList/StartRead/red");
            //手机红点
            if (!COMSingleton<PhoneCallDataManager>.Instance.ShowRed() && !WXFManager.getInstance().ShowRed())
            {
                right_startRed.enabled = false;
            }
            else
            {
                right_startRed.enabled = true;
            }
            if (phoneButton != null)
            {
                phoneButton.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_RIGHT_START); });
            }
            // Visibility is set after the listener is attached, so a button hidden now still works
            // once OnEnable shows it later.
            if (phoneButton != null)
            {
                phoneButton.gameObject.SetActive(NeedToActivatePhoneButton());
            }

            // The RightBtnList/LastRead slot serves as the notebook entry, and its visibility
            // comes from NeedToActivateDiaryButton.
            diaryButton = this.GetComponentByPath<Button>("RightBtnList/LastRead");
            if (diaryButton != null)
            {
                diaryButton.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_RIGHT_LAST); });
            }
            if (diaryButton != null)
            {
                diaryButton.gameObject.SetActive(NeedToActivateDiaryButton());
            }
            Button mailBtn = this.GetComponentByPath<Button>("RightBtnList/ChoiceRead");
            if (mailBtn != null)
            {
                mailBtn.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_RIGHT_CHOICE); });
            }

            Button addStarBtn = this.GetComponentByPath<Button>("TopBtnList/StartRead/add");
            if (addStarBtn != null)
            {
                addStarBtn.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_TOP_START); });
            }
            Button addDiamondBtn = this.GetComponentByPath<Button>("TopBtnList/LastRead/add");
            if (addDiamondBtn != null)
            {
                addDiamondBtn.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_TOP_LAST); });
            }

            Debug.Log("UIMainPage  PlayerInfoController");
            PlayerInfo playerInfo = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo();
            // readTrans is kept even when hidden, because CheckAndSetCVButtonActive and the
            // purchase callback toggle it later. The click listener is added only if the pack is
            // unpaid at this point.
            readTrans = transform.Find("LeftBtnList/StartRead");
            if (playerInfo.dubPayed)
            {
                readTrans.gameObject.SetActive(false);
            }
            else
            {
                Button endUpAttachmentsBtn = this.GetComponentByPath<Button>("LeftBtnList/StartRead");
                if (endUpAttachmentsBtn != null)
                {
                    endUpAttachmentsBtn.onClick.AddListener(() => { BtnOnClick(BtnTag.BTN_LEFT_START); });
                }
            }

            coinText = this.GetComponentByPath<Text>("TopBtnList/StartRead/value");
            // These are the starting values; later changes arrive through ReCoinEventBack and
            // ReDiamondEventBack.
            coinText.text = COMSingleton<PlayerInfoController>.Instance.GetCoin().ToString();
            diamondText = this.GetComponentByPath<Text>("TopBtnList/LastRead/value");
            diamondText.text = COMSingleton<PlayerInfoController>.Instance.GetDiamond().ToString();

            Button catClick = this.GetComponentByPath<Button>("catBtn");
            if (catClick != null)
            {
                catClick.onClick.AddListener(OnCat);
            }
            // These four references are used only by the cat coroutines and OnCat's bubble.
            catPartent = this.GetComponentByPath<Image>("catBtn/catPartent");
            cat = this.GetComponentByPath<Image>("catBtn/catPartent/cat");
            dialog = this.GetComponentByPath<Transform>("catBtn/dialog");
            desc = this.GetComponentByPath<Text>("catBtn/dialog/bg/desc");


            // The font comes from Resources when it is found there, otherwise from the asset
            // bundle. In both branches, every Text returned by GetComponentsInChildren gets that
            // font and 10 units of extra height; that overload skips inactive children. For
            // example, a 200x30 text becomes 200x40.
            Font font = Resources.Load<Font>("Fonts/optimized");
            if (font == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) =>
                {
                    font = bundle.LoadAsset<Font>("optimized");
                    Text[] texts = transform.GetComponentsInChildren<Text>();
                    for (int i = 0; i < texts.Length; i++)
                    {
                        texts[i].font = font;
                        texts[i].GetComponent<RectTransform>().sizeDelta = texts[i].GetComponent<RectTransform>().sizeDelta + new Vector2(0, 10);
                    }
                }, null, false);
            }
            else
            {
                Text[] texts = transform.GetComponentsInChildren<Text>();
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i].font = font;
                    texts[i].GetComponent<RectTransform>().sizeDelta = texts[i].GetComponent<RectTransform>().sizeDelta + new Vector2(0, 10);
                }
            }
            

            // Run again at the end, because the block above only hides readTrans for dubPayed.
            // This call also applies the chapter limit.
            CheckAndSetCVButtonActive();
        }

        /// <summary>
        /// Fills catSays, then builds catSprites from each name in catSpritePath. Resources is
        /// tried first, with the asset bundle as fallback, and each atlas's sprites are reordered
        /// by ALDELIXTool.Sort before being stored.
        /// </summary>
        private void LoadCatSprite()
        {
            catSays = new string[]{ "你的选择会导致不同的结局哟，跟从你的心吧~",
                                    "愿得一人心，白首不相离",
                                    "今天又是元气满满的一天喵~",
                                    "期待第二季内容",
            };
            catSprites = new List<Sprite[]>();
            for (int i = 0; i < catSpritePath.Length; i++)
            {
                // index copies i because a for-loop variable is shared across iterations. Without
                // the copy, each bundle callback would read the value i has when the callback
                // runs.
                int index = i;
                SpriteAtlas spriteAtlas = Resources.Load<SpriteAtlas>("Textures/CharacterPhiz/XiaoBai/" + catSpritePath[index] + "/" + catSpritePath[index]);
                if (spriteAtlas != null && spriteAtlas.spriteCount > 0)
                {
                    // GetSprites fills an array the caller supplies, so the array is sized to
                    // spriteCount first.
                    Sprite[] sprites = new Sprite[spriteAtlas.spriteCount];
                    spriteAtlas.GetSprites(sprites);
                    sprites = ALDELIXTool.Sort(sprites, string.Empty);
                    catSprites.Add(sprites);
                }
                else
                {
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Textures/CharacterPhiz/XiaoBai/" + catSpritePath[index], (bundle) =>
                    {
                        spriteAtlas = bundle.LoadAsset<SpriteAtlas>((catSpritePath[index]).ToLower());
                        if (spriteAtlas != null && spriteAtlas.spriteCount > 0)
                        {
                            Sprite[] sprites = new Sprite[spriteAtlas.spriteCount];
                            spriteAtlas.GetSprites(sprites);
                            sprites = ALDELIXTool.Sort(sprites, string.Empty);
                            catSprites.Add(sprites);
                            // A set that arrives from a bundle starts the animation from its
                            // callback, since it may arrive after the check at the end of this
                            // method.
                            CatBeginAnimation();
                        }
                    }, null, true);
                }
            }
            // Starts the idle loop only if some set is already present. CatBeginAni indexes
            // catSprites[_catFolderId], so it must not start on an empty list.
            if (catSprites != null && catSprites.Count > 0)
            {
                CatBeginAnimation();
            }
        }

        //按钮回调事件
        private void BtnOnClick(BtnTag tag)
        {
            // Each window case calls OpenWindow or OpenPage with a prefab path first. On a null
            // result it loads the bundle and opens the window from the prefab asset named in the
            // callback.
            switch (tag)
            {
                case BtnTag.BTN_LOWER_START:
                    OnStartButton();
                    break;
                case BtnTag.BTN_LOWER_LAST:
                    // The save window reads this static Type, so it is set before opening to
                    // choose load mode.
                    UISaveFile.Type = UISaveFile.OpenWindowType.LOAD;
                    UISaveFile visitRecordRead = UIController.Instance.OpenWindow<UISaveFile>(PrefabPath.UI_Save_File, null);
                    if (visitRecordRead == null)
                    {
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Save_FileAB, (bundle) =>
                        {
                            GameObject visitRecordReadPrefab = bundle.LoadAsset<GameObject>("UIStorySaveFile");
                            UIController.Instance.OpenWindow<UISaveFile>(visitRecordReadPrefab, null);
                        }, null, true);
                    }
                    break;
                case BtnTag.BTN_LOWER_CHOICE:
                    UIChooseChapter chooserChapter = UIController.Instance.OpenPage<UIChooseChapter>(PrefabPath.UI_ChooseChapter_Page);
                    if (chooserChapter == null)
                    {
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_ChooseChapter_PageAB, (bundle) =>
                        {
                            GameObject chooserChapterPrefab = bundle.LoadAsset<GameObject>("UIChooseChapter");
                            UIController.Instance.OpenPage<UIChooseChapter>(chooserChapterPrefab);
                        }, null, true);
                    }
                    break;
                case BtnTag.BTN_RIGHT_START:
                    UIPhoneWindow phone = UIController.Instance.OpenWindow<UIPhoneWindow>(PrefabPath.UI_Phone_Window,
                        null);
                    if (phone == null)
                    {
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Phone_WindowAB, (bundle) =>
                        {
                            GameObject phonePrefab = bundle.LoadAsset<GameObject>("UIPhoneWindow");
                            UIController.Instance.OpenWindow<UIPhoneWindow>(phonePrefab, null);
                        }, null, true);
                    }
                    break;
                case BtnTag.BTN_RIGHT_LAST:
                    UINotebook notebook = UIController.Instance.OpenWindow<UINotebook>(PrefabPath.UI_Notebook_Main,
                        null);
                    if (notebook == null)
                    {
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Notebook_MainAB, (bundle) =>
                        {
                            GameObject notebookPrefab = bundle.LoadAsset<GameObject>("UINotebook");
                            UIController.Instance.OpenWindow<UINotebook>(notebookPrefab, null);
                        }, null, true);
                    }
                    break;
                case BtnTag.BTN_RIGHT_CHOICE:
                    UISettingWindow setting = UIController.Instance.OpenWindow<UISettingWindow>(PrefabPath.UI_Setting_Window,
                        null);
                    if (setting == null)
                    {
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Setting_WindowAB, (bundle) =>
                        {
                            GameObject settingPrefab = bundle.LoadAsset<GameObject>("UISettingWindow");
                            UIController.Instance.OpenWindow<UISettingWindow>(settingPrefab, null);
                        }, null, true);
                    }
                    break;
                case BtnTag.BTN_TOP_START:
                    // The two top-up windows are opened by path only, with no bundle fallback.
                    UIController.Instance.OpenWindow<UIReCoinWindow>(PrefabPath.UI_ReCoin_Window);
                    break;
                case BtnTag.BTN_TOP_LAST:
                    UIController.Instance.OpenWindow<UIReDiamondWindow>(PrefabPath.UI_ReDiamond_Window);
                    break;
                case BtnTag.BTN_LEFT_START:
                    {
                        // self is captured for the purchase callback. The callback sets dubPayed,
                        // records the player info and then hides readTrans, so later calls to
                        // CheckAndSetCVButtonActive also keep the entry hidden.
                        var self = this;
                        GameManager.getInstance().BuyDataForNative("购买配音包后解锁全部配音需花费80星钻",0, 80, (string dataStr) =>
                        {
                            PlayerInfo playerInfoTemp = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo();
                            playerInfoTemp.dubPayed = true;
                            COMSingleton<PlayerInfoController>.Instance.RecordPlayerInfo();
                            Debug.Log("UIMainPage readTrans:" + readTrans);

                            self.readTrans.gameObject.SetActive(false);

                        });
                    }
                    break;
            }


        }
        /// <summary>
        /// Starts chapter 1 from the beginning. It stops the menu music and loads the chapter
        /// scene, passing action as LoadScene's callback; action finds the object named
        /// "Flowchart", restarts it and reloads the WeChat and call data. It also opens the reader
        /// page for chapter 1.
        /// </summary>
        private void OnStartButton()
        {
            COMSingleton<AudioSourceController>.Instance.StopBgMusic();
            UnityEngine.Events.UnityAction action = () =>
            {
                Flowchart flowchart = GameObject.Find("Flowchart").GetComponent<Flowchart>();
                COMSingleton<PlayerManager>.Instance.StopAndPlayFromTheBeginning(flowchart);
                COMSingleton<WechatManager>.Instance.ReadData(null);
                COMSingleton<PhoneCallDataManager>.Instance.ReadData();
            };
            string sceneName = "ALDELIX_Chapter1";
            Singleton<AssetBundleTool>.Instance.LoadScene(sceneName, null, false, action);

            // The chapter is fetched before the page opens so the bundle callback can capture it.
            // chapter.id is read at the end, so this lookup must not return null.
            Chapter chapter = COMSingleton<PlayerInfoController>.Instance.GetChapterById(1);

            UIReaderPage readerPage = UIController.Instance.OpenPage<UIReaderPage>(PrefabPath.UI_Reader_Page);
            if (readerPage == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Reader_PageAB, (bundle) =>
                {
                    GameObject readerPagePrefab = bundle.LoadAsset<GameObject>("UIReaderPage");
                    UIReaderPage readerPageTemp = UIController.Instance.OpenPage<UIReaderPage>(readerPagePrefab);
                    // In the fallback path, ChapterInfo is set inside the callback because the
                    // page only exists there.
                    readerPageTemp.ChapterInfo = chapter;
                }, null, true);
            }
            else
            {
                readerPage.ChapterInfo = chapter;
            }
            // Clears the cached review items so the new run starts with an empty review list.
            COMSingleton<StoryReviewManager>.Instance.ListCacheReviewItems.Clear();
            PELRIMEX.Adapter.PlatformInterfaceProvider.Interface.DataReport("avg_event_0034", CommonData.GetBookName(), chapter.id, typeof(UIMainPage).Name);
        }
        /// <summary>
        /// Buys coins with diamonds: param1 is the number of coins added and param2 the diamond
        /// cost. With 50 diamonds and a cost of 60, it opens a tip popup whose confirm opens the
        /// diamond top-up window. With a cost of 30, it adds the coins, deducts 30 diamonds and
        /// refreshes both texts.
        /// </summary>
        private void ReCoinEventBack(BaseEventArgs args)
        {
            EventArgsTwo<int, int> reCoinEvent = (EventArgsTwo<int, int>)args;
            int diamond = COMSingleton<PlayerInfoController>.Instance.GetDiamond();
            if (diamond < reCoinEvent.param2)
            {
                UIController.Instance.OpenPopup<UITipPopup>(PrefabPath.UI_Tip_Popup,
                    ()=> {
                        DebugUtil.Debug("Popup返回 -> 确认", true);
                        UIController.Instance.OpenWindow<UIReDiamondWindow>(PrefabPath.UI_ReDiamond_Window);
                    },
                    null,()=> {
                        DebugUtil.Debug("Popup返回 -> 取消", true);
                    }
                    );
            }
            else
            {
                COMSingleton<PlayerInfoController>.Instance.AddCoin(reCoinEvent.param1);
                COMSingleton<PlayerInfoController>.Instance.CutDiamond(reCoinEvent.param2);
                coinText.text = COMSingleton<PlayerInfoController>.Instance.GetCoin().ToString();
                diamondText.text = COMSingleton<PlayerInfoController>.Instance.GetDiamond().ToString();
            }
        }
        /// <summary>
        /// Adds param1 diamonds without any cost check and refreshes only the diamond text.
        /// </summary>
        private void ReDiamondEventBack(BaseEventArgs args)
        {
            EventArgsTwo<int, int> reCoinEvent = (EventArgsTwo<int, int>)args;
            COMSingleton<PlayerInfoController>.Instance.AddDiamond(reCoinEvent.param1);
            diamondText.text = COMSingleton<PlayerInfoController>.Instance.GetDiamond().ToString();
        }

        /// <summary>
        /// Clearing catBeginAni makes the idle loop switch to a random animation at its next check.
        /// The bubble only starts when none is showing.
        /// </summary>
        private void OnCat()
        {
            catBeginAni = false;

            if (!bDiaShow)
                StartCoroutine(CatdialogAni());
        }

#region Cat
        public override void Show()
        {
            base.Show();

            // Restarts the idle loop each time the page is shown.
            CatBeginAnimation();
        }

        private void CatBeginAnimation()
        {
            StartCoroutine(CatBeginAni());
        }

        /// <summary>
        /// catPartent holds frame 0 as a base image while cat steps through frames 1 to Length-1
        /// and wraps back to 1. Each frame waits Length/60 seconds, so a 31-frame set waits about
        /// 0.52 s per frame; a set with more frames steps more slowly.
        /// </summary>
        private IEnumerator CatBeginAni()
        {
            catPartent.sprite = catSprites[_catFolderId][0];
            int index = 1;
            Sprite[] sprites = catSprites[_catFolderId];
            while (true)
            {
                // Checked at the top of each pass, so a click takes effect after at most one frame
                // delay.
                if (!catBeginAni)
                {
                    CatOtherAnimation();
                    yield break;
                }
                yield return new WaitForSeconds(sprites.Length / 60.0f);
                cat.sprite = sprites[index];
                // catPartent becomes visible on the first frame change, after the first wait.
                if (!catPartent.gameObject.activeSelf)
                    catPartent.gameObject.SetActive(true);
                index++;
                if (index >= sprites.Length)
                {
                    index = 1;
                }
            }
        }

        private void CatOtherAnimation()
        {
            StartCoroutine(CatOtherAni());
        }

        /// <summary>
        /// Random.Range with ints excludes the maximum, so the pick runs from 1 to Count-1 and set
        /// 0 (the idle set) is never chosen. With 3 sets, it picks 1 or 2.
        /// </summary>
        private IEnumerator CatOtherAni()
        {
            int index = 1;
            int length = UnityEngine.Random.Range(1, catSprites.Count);
            Sprite[] sprites = catSprites[length];
            catPartent.sprite = catSprites[length][0];
            while (true)
            {
                yield return new WaitForSeconds(sprites.Length / 60.0f);
                cat.sprite = sprites[index];
                index++;
                // The chosen set plays once, frames 1 to Length-1. Then catBeginAni is restored
                // and the idle loop restarts.
                if (index >= sprites.Length)
                {
                    catBeginAni = true;
                    CatBeginAnimation();
                    yield break;
                }
            }
        }

        /// <summary>
        /// Runs four phases on dialog: grow, type the text, pulse, shrink. bDiaShow stays true
        /// throughout.
        /// </summary>
        private IEnumerator CatdialogAni()
        {
            int diaIndex = UnityEngine.Random.Range(0, catSays.Length);
            desc.text = string.Empty;
            bDiaShow = true;

            while (true)
            {
                yield return new WaitForSeconds(0.02f);
                // Grows by 0.1 every 0.02 s. Starting from zero, where the previous run leaves it,
                // that takes about 10 steps, and then the scale is clamped to exactly one.
                dialog.localScale += new Vector3(0.1f, 0.1f, 0.1f);
                if (dialog.localScale.x >= 1)
                {
                    dialog.localScale = Vector3.one;
                    break;
                }
            }

            // Shows one more character every 0.01 s. A 10-character line takes 10 updates but only
            // 9 waits, because the loop breaks before waiting after the last character.
            int iLength = 1;
            while (true)
            {
                desc.text = catSays[diaIndex].Substring(0, iLength);
                iLength++;
                if (iLength > catSays[diaIndex].Length)
                    break;
                yield return new WaitForSeconds(0.01f);
            }

            // dou runs from 1 to 10 and alternates +0.1 and -0.1, five times up and five times
            // down, with nine 0.3 s waits. The scale ends back at 1.
            int dou = 1;
            while (true)
            {
                if (dou % 2 == 1)
                    dialog.localScale += new Vector3(0.1f, 0.1f, 0.1f);
                else
                    dialog.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
                dou++;
                if (dou > 10)
                    break;
                yield return new WaitForSeconds(0.3f);
            }

            // Shrinks by 0.1 every 0.02 s, clamps to zero and clears bDiaShow so the next click
            // can show a new bubble.
            while (true)
            {
                yield return new WaitForSeconds(0.02f);
                dialog.localScale -= new Vector3(0.1f, 0.1f, 0.1f);
                if (dialog.localScale.x <= 0)
                {
                    dialog.localScale = Vector3.zero;
                    bDiaShow = false;
                    yield break;
                }
            }
        }
#endregion
    }
}
