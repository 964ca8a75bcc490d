/*
 * Builds a notebook window with four tabs: music, girlfriend, date and glass house. Each tab fills
 * a fixed set of image slots from a sprite set, one page at a time. Each tab's sprites come from
 * Resources, or from an asset bundle when Resources has none. Which entries are unlocked, and
 * which carry a red "new" dot, is read per key from PlayerInfoController note variables, falling
 * back to PlayerPrefs when the note variable is null. Writes go to both stores. InitWindow runs
 * the setup once, in this order: set fonts, wire every button, then fill every tab. After that,
 * BtnOnClick is the single handler for every button. It switches tabs, turns pages and opens
 * detail windows, clearing the red dot for whatever was viewed.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ALDELIX
{
    /// <summary>
    /// Window controller for the notebook. All per-tab state lives in fields that InitBtn assigns
    /// and the Set*Sprite methods read, so InitBtn must run before any click can arrive.
    /// </summary>
    public class UINotebook : UIWindow
    {
        #region Define

        /// <summary>
        /// Every wired button maps to one of these tags, and BtnOnClick switches on them. Numbering
        /// starts at 1, but no code here depends on the numeric values.
        /// </summary>
        enum BtnTag
        {
            BTN_LEFT_RETURN = 1,
            BTN_RIGHT_MUSIC,
            BTN_RIGHT_GIRLFRIEND,
            BTN_RIGHT_DATE,
            BTN_RIGHT_GLASSHOUSE,

            MUSIC_ITEM,
            MUSIC_PAGE_LEFT,
            MUSIC_PAGE_RIGHT,

            DATE_ITEM,
            DATE_PAGE_LEFT,
            DATE_PAGE_RIGHT,

            GIRLFRIEND_PAGE_LEFT,
            GIRLFRIEND_PAGE_RIGHT,

            GLASSHOUSE_PAGE_LEFT,
            GLASSHOUSE_PAGE_RIGHT,
        }

        #endregion

        /// <summary>
        /// Tab content roots found under "TabGroup". Calling SetAsLastSibling on one of them moves
        /// it last among its siblings, so it draws on top of the other panels and becomes the
        /// visible tab.
        /// </summary>
        Transform musicPanel;
        Transform girlFriendPanel;
        Transform datePanel;
        Transform glassHousePanel;

        /// <summary>
        /// Tab header rects in the fixed order music (0), girlfriend (1), date (2), glass house
        /// (3). DisplaceRect, CheckMark and BtnOnClick all index into it by these positions, so the
        /// order of the Add calls in InitBtn must not change.
        /// </summary>
        List<RectTransform> TabRectList;

        /// <summary>
        /// Index into TabRectList of the header currently shifted out. It starts at 0, which treats
        /// the music tab as selected at open without moving any header.
        /// </summary>
        int currentIndex;

        /// <summary>
        /// 发行碟片 部件
        /// </summary>
        Image music_item1, music_item2, music_item3, music_item4;
        /// <summary>
        /// One button per music slot, on the same GameObject as the matching image. The text child
        /// shows the title part of the sprite name, or "??????" while the entry is locked.
        /// </summary>
        Button music_item_btn1, music_item_btn2, music_item_btn3, music_item_btn4;
        Text music_item_text1, music_item_text2, music_item_text3, music_item_text4;

        /// <summary>
        /// Slot lists are built in LoadMusicSprite in slot order 1 to 4. Slot i of each list
        /// belongs to the same on-screen cell, and BtnOnClick's arg - 1 indexes the same position.
        /// </summary>
        List<Image> musicItemList;
        List<Button> musicItemBtnList;
        List<Text> musicItemTextList;

        /// <summary>
        /// Zero-based music page. Slot i shows musicSprites[musicPage * 4 + i], so page 2 covers
        /// sprites 8 to 11.
        /// </summary>
        int musicPage = 0;
        /// <summary>
        /// Every music sprite in load order. That order alone decides which sprite lands on which
        /// page and slot.
        /// </summary>
        Sprite[] musicSprites;

        /// <summary>
        /// 碧海银空 部件
        /// </summary>
        Image date_item1, date_item2, date_item3, date_item4, date_item5, date_item6;
        /// <summary>
        /// Six date slots per page, in the order left top/mid/bottom, then right top/mid/bottom,
        /// matching DATE_ITEM arg values 1 to 6.
        /// </summary>
        Button date_item_btn1, date_item_btn2, date_item_btn3, date_item_btn4, date_item_btn5, date_item_btn6;

        List<Image> dateItemList;
        List<Button> dateItemBtnList;

        /// <summary>
        /// Zero-based date page. Slot i shows dateSprites[datePage * 6 + i].
        /// </summary>
        int datePage = 0;
        Sprite[] dateSprites;

        /// <summary>
        /// 女友食谱 部件
        /// </summary>
        Image girlFriend_item1, girlFriend_item2;

        /// <summary>
        /// Two image slots per girlfriend page (left, right). These slots have no buttons and no
        /// red dots.
        /// </summary>
        List<Image> girlFriendItemList;

        /// <summary>
        /// Zero-based girlfriend page. How many pages exist comes from the stored unlock count, not
        /// from the sprite count.
        /// </summary>
        int girlFriendPage = 0;
        Sprite[] girlFriendSprites;

        /// <summary>
        /// 玻璃屋秘剧 部件
        /// </summary>
        Image glassHouse_item1, glassHouse_item2;

        List<Image> glassHouseItemList;

        /// <summary>
        /// Zero-based glass house page, paged two at a time, like the girlfriend tab.
        /// </summary>
        int glassHousePage = 0;
        Sprite[] glassHouseSprites;

        // 材质
        [SerializeField]
        Material material;

        /// <summary>
        /// Previous/next buttons for each tab. The Set*Sprite methods toggle their interactable
        /// flag after every refresh, so each must be assigned before its tab's Load*Sprite call.
        /// </summary>
        Button glassHouse_page_left, glassHouse_page_right, girlFriend_page_left, girlFriend_page_right,
               date_page_left, date_page_right, music_page_left, music_page_right;

        /// <summary>
        /// Entry point for the window. SetFont runs before InitBtn so the 10-unit height increase
        /// applies to text that has not been filled yet.
        /// </summary>
        protected override void InitWindow(object arg = null)
        {
            // Invoke looks the method up by its string name, so renaming StartToFlashReturn
            // silently stops the 15-second delayed flash of the return button.
            DebugUtil.Debug("notebook", true);
            SetFont();
            InitBtn();

            Invoke("StartToFlashReturn", 15);
            ShowCollectTipIfNecessary();
        }

        /// <summary>
        /// Shows at most one "new collection" popup per open, and each kind only once per device,
        /// because the flag is set in PlayerPrefs. Music takes priority: the date check is skipped
        /// entirely when the music popup has already been chosen.
        /// </summary>
        void ShowCollectTipIfNecessary()
        {
            bool showPopup = false;
            string tip = string.Empty;

            // This flag stays 0 until the first time music data exists. Once it is set to 1, this
            // block never runs again.
            string KEY_FIRST_TIME_COLLECT_MUSIC = "ALDELIX_FIRST_TIME_COLLECT_MUSIC";

            if (PlayerPrefs.GetInt(KEY_FIRST_TIME_COLLECT_MUSIC, 0) == 0)
            {
                // Reads the note variable first. A null result means no note value exists, and the
                // PlayerPrefs copy, defaulting to "{}", is used instead.
                var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_music");
                string res = null;
                if (o == null)
                {
                    res = PlayerPrefs.GetString("notebook_music", "{}");
                }
                else
                {
                    res = (string)o;
                }

                // An empty string or the literal "{}" means nothing has been collected. Any other
                // text, even JSON whose values are all 0, counts as collected.
                if (!(string.IsNullOrEmpty(res)) && !(res.Equals("{}")))
                {
                    showPopup = true;
                    tip = "收集到新的音乐海报";

                    PlayerPrefs.SetInt(KEY_FIRST_TIME_COLLECT_MUSIC, 1);
                }
            }

            string KEY_FIRST_TIME_COLLECT_DATE = "ALDELIX_FIRST_TIME_COLLECT_DATE";
            // The !showPopup check keeps the date flag unset while a music popup is pending. The
            // date tip therefore shows on a later open instead of being lost.
            if (PlayerPrefs.GetInt(KEY_FIRST_TIME_COLLECT_DATE, 0) == 0 && !showPopup)
            {
                var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_date");
                string res = null;
                if (o == null)
                {
                    res = PlayerPrefs.GetString("notebook_date", "{}");
                }
                else
                {
                    res = (string)o;
                }

                if (!(string.IsNullOrEmpty(res)) && !(res.Equals("{}")))
                {
                    showPopup = true;
                    tip = "收集到新的明信片";
                    PlayerPrefs.SetInt(KEY_FIRST_TIME_COLLECT_DATE, 1);
                }
            }

            // 弹出显示
            if (showPopup)
            {
                // OpenPopup returns null when the prefab cannot be opened from the path. The
                // fallback then loads it from an asset bundle and sets the same tip text inside
                // the callback.
                var popup = UIController.Instance.OpenPopup<UIGenericPopup>(PrefabPath.UI_Generic_Popup);
                if (popup == null)
                {
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Generic_PopupAB, (Bundle bundle) =>
                    {
                        var prefab = bundle.LoadAsset<GameObject>("UIGenericPopup");
                        UIGenericPopup genericPopup = UIController.Instance.OpenPopup<UIGenericPopup>(prefab);
                        genericPopup.SetTitleAndContent(string.Empty, tip);
                    });
                }
                else
                {
                    popup.SetTitleAndContent(string.Empty, tip);
                }
            }
        }

        /// <summary>
        /// Applies one font to every Text under this window. It tries Resources first and falls
        /// back to an asset bundle, applying the font inside the callback.
        /// </summary>
        private void SetFont()
        {
            // Each Text also grows 10 units in height. Because sizeDelta is added to rather than
            // set, calling this method twice would add 20.
            Font font = Resources.Load<Font>("Fonts/optimized");
            if (font == null)
            {
                // The argument list ends with null and false, and the apply loop runs only when
                // the bundle callback fires. The loop is the same as the synchronous branch below.
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (Bundle bundle) =>
                {
                    font = bundle.LoadAsset<Font>("optimized");
                    Text[] texts = transform.GetComponentsInChildren<Text>();
                    for (int i = 0; i < texts.Length; i++)
                    {
                        texts[i].font = font;
                        texts[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10);
                    }
                }, null, false);
            }
            else
            {
                Text[] texts = transform.GetComponentsInChildren<Text>();
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i].font = font;
                    texts[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10);
                }

            }
        }

        /// <summary>
        /// Wires every button to BtnOnClick through a lambda carrying its tag, and for item buttons
        /// a 1-based slot number. It then builds TabRectList, lights the tab dots and fills each
        /// tab. The null-conditional ?. skips wiring for any button not found at its path.
        /// </summary>
        private void InitBtn()
        {
            var returnRead = this.GetComponentByPath<UnityEngine.UI.Button>("LeftBtnList/ReturnRead");
            returnRead?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.BTN_LEFT_RETURN);
            });

            var music = this.GetComponentByPath<UnityEngine.UI.Button>("RightBtnList/MusicRead");
            music?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.BTN_RIGHT_MUSIC);
            });

            // The same child path is read again as a RectTransform. This is what DisplaceRect
            // moves when the tab is selected.
            RectTransform musicRect = this.GetComponentByPath<RectTransform>("RightBtnList/MusicRead");

            var girlFriend = this.GetComponentByPath<Button>("RightBtnList/GirlFriendRead");
            girlFriend?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.BTN_RIGHT_GIRLFRIEND);
            });
            RectTransform girlFriendRect = this.GetComponentByPath<RectTransform>("RightBtnList/GirlFriendRead");

            var date = this.GetComponentByPath<Button>("RightBtnList/DateRead");
            date?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.BTN_RIGHT_DATE);
            });
            RectTransform dateRect = this.GetComponentByPath<RectTransform>("RightBtnList/DateRead");

            var glassHouse = this.GetComponentByPath<Button>("RightBtnList/GlassHouseRead");
            glassHouse?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.BTN_RIGHT_GLASSHOUSE);
            });
            RectTransform glassHouseRect = this.GetComponentByPath<RectTransform>("RightBtnList/GlassHouseRead");

            // The Add order here fixes the indices 0 to 3 used everywhere else. CheckMark runs
            // right after it because it reads TabRectList[1], [2] and [3].
            TabRectList = new List<RectTransform>();
            TabRectList.Add(musicRect);
            TabRectList.Add(girlFriendRect);
            TabRectList.Add(dateRect);
            TabRectList.Add(glassHouseRect);
            // 标记检测
            CheckMark();

            // tab 界面
            musicPanel = this.gameObject.transform.Find("TabGroup/MusicTab");
            // Transform.Find with a slash path searches below this object by hierarchy path. A
            // renamed child makes the field null, and the tab-switch cases would then throw.
            girlFriendPanel = this.gameObject.transform.Find("TabGroup/GirlFriendTab");
            datePanel = this.gameObject.transform.Find("TabGroup/DateTab");
            glassHousePanel = this.gameObject.transform.Find("TabGroup/GlassHouseTab");

            // 发行碟片 部件
            music_item1 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/MusicTab/LeftTopRead");
            // The image and the button share one GameObject. Slot 1 passes arg 1, which BtnOnClick
            // turns into sprite index musicPage * 4 + 0.
            music_item_btn1 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/MusicTab/LeftTopRead");
            music_item_btn1?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.MUSIC_ITEM, 1);
            });
            music_item_text1 = this.GetComponentByPath<UnityEngine.UI.Text>("TabGroup/MusicTab/LeftTopRead/Text");

            music_item2 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/MusicTab/LeftBottomRead");
            music_item_btn2 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/MusicTab/LeftBottomRead");
            music_item_btn2?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.MUSIC_ITEM, 2);
            });
            music_item_text2 = this.GetComponentByPath<UnityEngine.UI.Text>("TabGroup/MusicTab/LeftBottomRead/Text");

            music_item3 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/MusicTab/RightTopRead");
            music_item_btn3 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/MusicTab/RightTopRead");
            music_item_btn3?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.MUSIC_ITEM, 3);
            });
            music_item_text3 = this.GetComponentByPath<UnityEngine.UI.Text>("TabGroup/MusicTab/RightTopRead/Text");

            music_item4 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/MusicTab/RightBottomRead");
            music_item_btn4 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/MusicTab/RightBottomRead");
            music_item_btn4?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.MUSIC_ITEM, 4);
            });
            music_item_text4 = this.GetComponentByPath<UnityEngine.UI.Text>("TabGroup/MusicTab/RightBottomRead/Text");

            // 页码
            music_page_left = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/MusicTab/PageBtnList/LeftRead");
            // The page handlers re-check the page bounds themselves, so a click that slips through
            // while the button is interactable still cannot leave the valid range.
            music_page_left?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.MUSIC_PAGE_LEFT);
            });

            music_page_right = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/MusicTab/PageBtnList/RightRead");
            music_page_right?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.MUSIC_PAGE_RIGHT);
            });

            // Called after every music slot and both page buttons are assigned. SetMusicSprite may
            // run synchronously inside it and dereferences all of them.
            LoadMusicSprite();

            // 碧海银空 部件
            date_item1 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/DateTab/LeftTopRead");
            // Date slots wire arg 1 to 6. BtnOnClick maps that to dateSprites[datePage * 6 + arg -
            // 1].
            date_item_btn1 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/LeftTopRead");
            date_item_btn1?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_ITEM, 1);
            });

            date_item2 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/DateTab/LeftMidRead");
            date_item_btn2 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/LeftMidRead");
            date_item_btn2?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_ITEM, 2);
            });

            date_item3 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/DateTab/LeftBottomRead");
            date_item_btn3 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/LeftBottomRead");
            date_item_btn3?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_ITEM, 3);
            });

            date_item4 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/DateTab/RightTopRead");
            date_item_btn4 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/RightTopRead");
            date_item_btn4?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_ITEM, 4);
            });

            date_item5 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/DateTab/RightMidRead");
            date_item_btn5 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/RightMidRead");
            date_item_btn5?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_ITEM, 5);
            });

            date_item6 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/DateTab/RightBottomRead");
            date_item_btn6 = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/RightBottomRead");
            date_item_btn6?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_ITEM, 6);
            });

            // Date paging is bounded by Ceil(dateSprites.Length / 6). With 13 sprites, that gives
            // pages 0, 1 and 2.
            date_page_left = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/PageBtnList/LeftRead");
            date_page_left?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_PAGE_LEFT);
            });

            date_page_right = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/DateTab/PageBtnList/RightRead");
            date_page_right?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.DATE_PAGE_RIGHT);
            });

            // All six date slots and both date page buttons must be assigned before this call, for
            // the same reason as LoadMusicSprite.
            LoadDateSprite();

            // 女友食谱 部件
            girlFriend_item1 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/GirlFriendTab/LeftImage");
            // The girlfriend tab has only display images. Its buttons are the two page buttons,
            // and its lock state is a stored count rather than a JSON map.
            girlFriend_item2 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/GirlFriendTab/RightImage");
            girlFriend_page_left = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/GirlFriendTab/PageBtnList/LeftRead");
            girlFriend_page_left?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.GIRLFRIEND_PAGE_LEFT);
            });

            girlFriend_page_right = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/GirlFriendTab/PageBtnList/RightRead");
            girlFriend_page_right?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.GIRLFRIEND_PAGE_RIGHT);
            });

            // Girlfriend sprites are shown only up to the stored unlock count, so the load and
            // refresh happen here once and again on every page turn.
            LoadGirlFriendSprite();

            // 玻璃屋秘剧 部件
            glassHouse_item1 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/GlassHouseTab/LeftImage");
            glassHouse_item2 = this.GetComponentByPath<UnityEngine.UI.Image>("TabGroup/GlassHouseTab/RightImage");
            glassHouse_page_left = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/GlassHouseTab/PageBtnList/LeftRead");
            glassHouse_page_left?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.GLASSHOUSE_PAGE_LEFT);
            });

            glassHouse_page_right = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/GlassHouseTab/PageBtnList/RightRead");
            glassHouse_page_right?.onClick.AddListener(() =>
            {
                BtnOnClick(BtnTag.GLASSHOUSE_PAGE_RIGHT);
            });

            // Last step of setup. From here on, every tab's fields and lists are expected to
            // exist.
            LoadGlassHouseSprite();
        }

        /// <summary>
        /// Runs 15 seconds after InitWindow through Invoke. It plays the DOTweenAnimation on the
        /// return button if both the button and the component are found, and does nothing
        /// otherwise.
        /// </summary>
        private void StartToFlashReturn()
        {
            var returnRead = this.GetComponentByPath<Button>("LeftBtnList/ReturnRead");
            DOTweenAnimation anim = returnRead?.GetComponent<DOTweenAnimation>();
            anim?.DOPlay();
        }

        /// <summary>
        /// Lights the red dot on the girlfriend, date and glass house tab headers from stored
        /// state. The music header has no header-level check here.
        /// </summary>
        void CheckMark()
        {
            #region 女友食谱打标记

            // The girlfriend mark is an int flag: 1 lights the dot, and any other value leaves it
            // as it is. The cast (int)o needs the note variable to hold a boxed int.
            var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_girlfriend_mark");
            int res = 0;
            if (o == null)
            {
                res = PlayerPrefs.GetInt("notebook_girlfriend_mark", 0);
            }
            else
            {
                res = (int)o;
            }

            if (res == 1)
                TabRectList[1].GetComponentByPath<Image>("Image").gameObject.SetActive(true);

            #endregion

            #region 碧海银空打标记

            // The date state is a JSON object mapping each postcard name to a number. The tab dot
            // lights when any entry equals 1. For example, {"a":0,"b":1} lights it and {"a":0}
            // does not.
            o = PlayerInfoController.Instance.LoadNoteVariable("notebook_date");
            string resStr = null;
            if (o == null)
            {
                resStr = PlayerPrefs.GetString("notebook_date", "{}");
            }
            else
            {
                resStr = (string)o;
            }
            var json = JSON.Parse(resStr).AsObject;
            foreach (var cloneJson in json.Children)
            {
                // int.Parse on each value requires every stored value to be an integer string, or
                // parsing throws.
                if (int.Parse(cloneJson.Value) == 1)
                {
                    TabRectList[2].GetComponentByPath<Image>("Image").gameObject.SetActive(true);
                }
            }

            #endregion

            #region 玻璃屋打标记

            // Same flag rule as the girlfriend mark. BtnOnClick resets both stores to 0 when this
            // tab is opened.
            o = PlayerInfoController.Instance.LoadNoteVariable("notebook_glasshouse_mark");
            int glassNumber = 0;
            if (o == null)
            {
                glassNumber = PlayerPrefs.GetInt("notebook_glasshouse_mark", 0);
            }
            else
            {
                glassNumber = (int)o;
            }

            if (glassNumber == 1)
                TabRectList[3].GetComponentByPath<Image>("Image").gameObject.SetActive(true);

            #endregion
        }

        /// <summary>
        /// Sets one slot's lock and dot state from the JSON map stored under key, looking it up by
        /// index. A missing entry locks the slot. A present entry unlocks it, and the value 1 shows
        /// the red dot. Viewing an entry in BtnOnClick rewrites it to 0, which hides the dot but
        /// keeps the slot unlocked.
        /// </summary>
        void checkButton(Button button, Image image, string key, string index, Text text = null)
        {
            var o = PlayerInfoController.Instance.LoadNoteVariable(key);
            string res = null;
            if (o == null)
            {
                res = PlayerPrefs.GetString(key, "{}");
            }
            else
            {
                res = (string)o;
            }

            // In SimpleJSON, a missing key returns a node that compares equal to null, which is
            // how unseen entries are detected below.
            var json = JSON.Parse(res).AsObject;

            // 未见状态
            if (json[index] == null)
            {
                // Locked: the slot cannot be clicked, the serialized material is applied to its
                // image, and any title is replaced with "??????".
                button.interactable = false;

                image.material = material;
                if (text != null)
                    text.text = "??????";

                // 隐藏标记
                button.GetComponentByPath<Image>("Image").gameObject.SetActive(false);
            }
            else
            { // 已见状态
                button.interactable = true;

                // Setting the material to null restores the image's default material, removing the
                // locked look.
                image.material = null;
                // SimpleJSON compares the node with the int 1 through its numeric value. So an
                // entry of 1 means collected but not yet viewed.
                if (json[index] == 1)
                {
                    // 设置红点标记
                    button.GetComponentByPath<Image>("Image").gameObject.SetActive(true);
                }
                else
                {
                    button.GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                }
            }
        }

        // 发行碟片
        private void LoadMusicSprite()
        {
            // Tries Resources first. An empty or null result falls back to the "record" asset
            // bundle, and the slot lists are built in both branches before SetMusicSprite runs.
            musicSprites = Resources.LoadAll<Sprite>("Textures/Notebook/Record");
            if (musicSprites == null || musicSprites.Length <= 0)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Textures/Notebook/record", (Bundle bundle) =>
                {
                    // In the bundle branch, the lists are only created inside the callback. Until
                    // it fires, musicItemList is null, and a music page click would throw in
                    // SetMusicSprite.
                    musicSprites = bundle.LoadAllAssets<Sprite>();

                    musicItemList = new List<Image>();
                    musicItemList.Add(music_item1);
                    musicItemList.Add(music_item2);
                    musicItemList.Add(music_item3);
                    musicItemList.Add(music_item4);

                    musicItemBtnList = new List<Button>();
                    musicItemBtnList.Add(music_item_btn1);
                    musicItemBtnList.Add(music_item_btn2);
                    musicItemBtnList.Add(music_item_btn3);
                    musicItemBtnList.Add(music_item_btn4);

                    musicItemTextList = new List<Text>();
                    musicItemTextList.Add(music_item_text1);
                    musicItemTextList.Add(music_item_text2);
                    musicItemTextList.Add(music_item_text3);
                    musicItemTextList.Add(music_item_text4);

                    SetMusicSprite();
                });
            }
            else
            {
                musicItemList = new List<Image>();
                musicItemList.Add(music_item1);
                musicItemList.Add(music_item2);
                musicItemList.Add(music_item3);
                musicItemList.Add(music_item4);

                musicItemBtnList = new List<Button>();
                musicItemBtnList.Add(music_item_btn1);
                musicItemBtnList.Add(music_item_btn2);
                musicItemBtnList.Add(music_item_btn3);
                musicItemBtnList.Add(music_item_btn4);

                musicItemTextList = new List<Text>();
                musicItemTextList.Add(music_item_text1);
                musicItemTextList.Add(music_item_text2);
                musicItemTextList.Add(music_item_text3);
                musicItemTextList.Add(music_item_text4);

                SetMusicSprite();
            }
        }

        /// <summary>
        /// Shows music page musicPage across the four slots. Slots past the end of musicSprites are
        /// hidden and locked. Both page buttons are then set from the page bounds.
        /// </summary>
        private void SetMusicSprite()
        {
            for (int i = 0; i < musicItemList.Count; i++)
            {
                // Example with 10 sprites on page 2: slots 0 and 1 show sprites 8 and 9. Slots 2
                // and 3 (indices 10 and 11) fall into the hide branch.
                if (musicPage * 4 + i < musicSprites.Length)
                {
                    if (!(musicItemList[i].enabled))
                    {
                        musicItemList[i].enabled = true;
                    }
                    musicItemList[i].sprite = musicSprites[musicPage * 4 + i];
                    // Sprite names are split on '_': the part after the first underscore is the
                    // title, and the part before it is the JSON key passed to checkButton. A name
                    // without '_' makes the [1] index throw.
                    musicItemTextList[i].text = musicSprites[musicPage * 4 + i].name.Split('_')[1];
                    // checkButton runs after the title is set, so a locked slot's title is
                    // overwritten with "??????".
                    checkButton(musicItemBtnList[i], musicItemList[i], "notebook_music", musicSprites[musicPage * 4 + i].name.Split('_')[0], musicItemTextList[i]);
                }
                else
                {
                    // An empty slot is fully cleared: image hidden, no text, not clickable, and
                    // its red dot turned off.
                    musicItemList[i].enabled = false;
                    musicItemTextList[i].text = string.Empty;
                    musicItemBtnList[i].interactable = false;
                    musicItemBtnList[i].GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                }
            }
            // 修改按钮状态
            if (musicPage <= 0)
            {
                music_page_left.interactable = false;
            }
            else
            {
                music_page_left.interactable = true;
            }

            // Page count is Ceil(Length / 4). With 10 sprites there are 3 pages, and on page 2, 2
            // + 1 >= 3 disables the next button. With 0 sprites, the next button is always
            // disabled.
            if (musicPage + 1 >= Mathf.Ceil(musicSprites.Length / 4f))
            {
                music_page_right.interactable = false;
            }
            else
            {
                music_page_right.interactable = true;
            }

        }

        // 碧海银空
        private void LoadDateSprite()
        {
            // Same Resources-then-bundle pattern as the music tab, using the "Postcard" set and
            // six slots.
            dateSprites = Resources.LoadAll<Sprite>("Textures/Notebook/Postcard");
            if (dateSprites == null || dateSprites.Length <= 0)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Textures/Notebook/postcard", (Bundle bundle) =>
                {
                    dateSprites = bundle.LoadAllAssets<Sprite>();

                    dateItemList = new List<Image>();
                    dateItemList.Add(date_item1);
                    dateItemList.Add(date_item2);
                    dateItemList.Add(date_item3);
                    dateItemList.Add(date_item4);
                    dateItemList.Add(date_item5);
                    dateItemList.Add(date_item6);

                    dateItemBtnList = new List<Button>();
                    dateItemBtnList.Add(date_item_btn1);
                    dateItemBtnList.Add(date_item_btn2);
                    dateItemBtnList.Add(date_item_btn3);
                    dateItemBtnList.Add(date_item_btn4);
                    dateItemBtnList.Add(date_item_btn5);
                    dateItemBtnList.Add(date_item_btn6);

                    SetDateSprite();
                });
            }
            else
            {
                dateItemList = new List<Image>();
                dateItemList.Add(date_item1);
                dateItemList.Add(date_item2);
                dateItemList.Add(date_item3);
                dateItemList.Add(date_item4);
                dateItemList.Add(date_item5);
                dateItemList.Add(date_item6);

                dateItemBtnList = new List<Button>();
                dateItemBtnList.Add(date_item_btn1);
                dateItemBtnList.Add(date_item_btn2);
                dateItemBtnList.Add(date_item_btn3);
                dateItemBtnList.Add(date_item_btn4);
                dateItemBtnList.Add(date_item_btn5);
                dateItemBtnList.Add(date_item_btn6);

                SetDateSprite();
            }
        }

        /// <summary>
        /// Shows date page datePage across six slots. Each unlock key is the full sprite name, with
        /// no '_' split. Page bounds use Ceil(Length / 6).
        /// </summary>
        private void SetDateSprite()
        {
            for (int i = 0; i < dateItemList.Count; i++)
            {
                if (datePage * 6 + i < dateSprites.Length)
                {
                    if (!(dateItemList[i].enabled))
                    {
                        dateItemList[i].enabled = true;
                    }
                    dateItemList[i].sprite = dateSprites[datePage * 6 + i];
                    // No text argument is passed, so a locked date slot only gets the material and
                    // lock. No placeholder title is written.
                    checkButton(dateItemBtnList[i], dateItemList[i], "notebook_date", dateSprites[datePage * 6 + i].name);
                }
                else
                {
                    // An empty slot is hidden and made non-interactive. The dot lookup here goes
                    // through the slot image rather than the button list.
                    dateItemList[i].enabled = false;
                    dateItemBtnList[i].interactable = false;
                    dateItemList[i].GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                }
            }

            // 修改按钮状态
            if (datePage <= 0)
            {
                date_page_left.interactable = false;
            }
            else
            {
                date_page_left.interactable = true;
            }

            // Example with 13 sprites: Ceil(13 / 6) is 3 pages, so the next button turns off on
            // page 2.
            if (datePage + 1 >= Mathf.Ceil(dateSprites.Length / 6f))
            {
                date_page_right.interactable = false;
            }
            else
            {
                date_page_right.interactable = true;
            }
        }

        // 女友食谱
        private void LoadGirlFriendSprite()
        {
            // Loads the recipe sprites. The two-slot list is built in both branches before
            // SetGirlFriendSprite runs.
            girlFriendSprites = Resources.LoadAll<Sprite>("Textures/Notebook/Recipe");
            if (girlFriendSprites == null || girlFriendSprites.Length <= 0)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Textures/Notebook/recipe", (Bundle bundle) =>
                {
                    girlFriendSprites = bundle.LoadAllAssets<Sprite>();

                    girlFriendItemList = new List<Image>();
                    girlFriendItemList.Add(girlFriend_item1);
                    girlFriendItemList.Add(girlFriend_item2);
                    SetGirlFriendSprite();
                });
            }
            else
            {
                girlFriendItemList = new List<Image>();
                girlFriendItemList.Add(girlFriend_item1);
                girlFriendItemList.Add(girlFriend_item2);
                SetGirlFriendSprite();
            }
        }

        /// <summary>
        /// Reveals only the first res sprites, where res is the stored unlock count, paging two at
        /// a time. For example, with res = 3, page 0 shows sprites 0 and 1. Page 1 shows sprite 2
        /// and hides the right slot, and Ceil(3 / 2) = 2 pages disables next there.
        /// </summary>
        private void SetGirlFriendSprite()
        {
            var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_girlfriend");
            int res = 0;
            if (o == null)
            {
                res = PlayerPrefs.GetInt("notebook_girlfriend", 0);
            }
            else
            {
                // Unboxing requires the note variable to hold an int. The count also has to stay
                // within the sprite array length, or the index below throws.
                res = (int)o;
            }

            for (int i = 0; i < girlFriendItemList.Count; i++)
            {
                if (girlFriendPage * 2 + i < res)
                {
                    if (!(girlFriendItemList[i].enabled))
                    {
                        girlFriendItemList[i].enabled = true;
                    }
                    girlFriendItemList[i].sprite = girlFriendSprites[girlFriendPage * 2 + i];
                }
                else
                {
                    girlFriendItemList[i].enabled = false;
                }
            }
            // 修改按钮状态
            if (girlFriendPage <= 0)
            {
                girlFriend_page_left.interactable = false;
            }
            else
            {
                girlFriend_page_left.interactable = true;
            }

            // The float cast matters. With res = 3, the integer division 3 / 2 would give 1 page
            // and hide sprite 2, while Ceil(1.5) gives 2 pages.
            if (girlFriendPage + 1 >= Mathf.Ceil((float)res / 2f))
            {
                girlFriend_page_right.interactable = false;
            }
            else
            {
                girlFriend_page_right.interactable = true;
            }
        }

        // 玻璃屋秘剧
        private void LoadGlassHouseSprite()
        {
            // Loads the "Diary" sprites for the glass house tab. The bundle path here uses the
            // same capitalisation as the Resources path.
            glassHouseSprites = Resources.LoadAll<Sprite>("Textures/Notebook/Diary");
            if (glassHouseSprites == null || glassHouseSprites.Length <= 0)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Textures/Notebook/Diary", (Bundle bundle) =>
                {
                    glassHouseSprites = bundle.LoadAllAssets<Sprite>();

                    glassHouseItemList = new List<Image>();
                    glassHouseItemList.Add(glassHouse_item1);
                    glassHouseItemList.Add(glassHouse_item2);
                    SetGlassHouseSprite();
                });
            }
            else
            {
                glassHouseItemList = new List<Image>();
                glassHouseItemList.Add(glassHouse_item1);
                glassHouseItemList.Add(glassHouse_item2);
                SetGlassHouseSprite();
            }
        }

        /// <summary>
        /// Same count-based, two-per-page reveal as SetGirlFriendSprite, driven by the
        /// "notebook_glasshouse" count.
        /// </summary>
        private void SetGlassHouseSprite()
        {
            var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_glasshouse");
            int res = 0;
            if (o == null)
            {
                res = PlayerPrefs.GetInt("notebook_glasshouse", 0);
            }
            else
            {
                res = (int)o;
            }

            for (int i = 0; i < glassHouseItemList.Count; i++)
            {
                if (glassHousePage * 2 + i < res)
                {
                    if (!(glassHouseItemList[i].enabled))
                    {
                        glassHouseItemList[i].enabled = true;
                    }
                    glassHouseItemList[i].sprite = glassHouseSprites[glassHousePage * 2 + i];
                }
                else
                {
                    glassHouseItemList[i].enabled = false;
                }
            }
            // 修改按钮状态
            if (glassHousePage <= 0)
            {
                glassHouse_page_left.interactable = false;
            }
            else
            {
                glassHouse_page_left.interactable = true;
            }

            if (glassHousePage + 1 >= Mathf.Ceil((float)res / 2f))
            {
                glassHouse_page_right.interactable = false;
            }
            else
            {
                glassHouse_page_right.interactable = true;
            }
        }

        /// <summary>
        /// Moves the newly selected tab header 18 units left and returns the previous one 18 units
        /// right, so exactly one header sits shifted at a time. For example, going from tab 0 to
        /// tab 2 moves header 0 by +18 and header 2 by -18, then sets currentIndex to 2.
        /// Reselecting the current tab moves nothing.
        /// </summary>
        private void DisplaceRect(int index)
        {
            for (int i = 0; i < TabRectList.Count; i++)
            {
                if (i == index && currentIndex != index)
                {
                    TabRectList[currentIndex].localPosition = new Vector3(TabRectList[currentIndex].localPosition.x + 18, TabRectList[currentIndex].localPosition.y, TabRectList[currentIndex].localPosition.z);
                    TabRectList[index].localPosition = new Vector3(TabRectList[index].localPosition.x - 18, TabRectList[index].localPosition.y, TabRectList[index].localPosition.z);
                }
            }

            // Updated even when nothing moved, which keeps currentIndex pointing at the header
            // that is currently shifted.
            currentIndex = index;
        }

        /// <summary>
        /// Single click dispatcher. arg is the 1-based slot number for MUSIC_ITEM and DATE_ITEM,
        /// and -1 for every other tag.
        /// </summary>
        private void BtnOnClick(BtnTag btnTag, int arg = -1)
        {
            NotebookObject notebookObject;
            switch (btnTag)
            {
                case BtnTag.BTN_LEFT_RETURN:
                    UIController.Instance.CloseCurrentWindow();
                    break;

                case BtnTag.BTN_RIGHT_MUSIC:
                    // The music tab clears no stored mark here. Its per-item dots are cleared only
                    // when an item is opened.
                    musicPanel.SetAsLastSibling();
                    DisplaceRect(0);
                    break;

                case BtnTag.BTN_RIGHT_GIRLFRIEND:
                    girlFriendPanel.SetAsLastSibling();
                    DisplaceRect(1);
                    // Opening the girlfriend tab hides its header dot and writes 0 to both stores,
                    // so CheckMark will not light it again on the next open.
                    TabRectList[1].GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                    PlayerPrefs.SetInt("notebook_girlfriend_mark", 0);
                    PlayerInfoController.Instance.SaveNoteVariable("notebook_girlfriend_mark", 0);
                    break;

                case BtnTag.BTN_RIGHT_DATE:
                    datePanel.SetAsLastSibling();
                    DisplaceRect(2);
                    // Only the header dot is hidden for the date tab. Its stored JSON is left
                    // alone, so CheckMark relights the header while any postcard still holds 1.
                    TabRectList[2].GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                    break;

                case BtnTag.BTN_RIGHT_GLASSHOUSE:
                    glassHousePanel.SetAsLastSibling();
                    DisplaceRect(3);
                    TabRectList[3].GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                    PlayerPrefs.SetInt("notebook_glasshouse_mark", 0);
                    PlayerInfoController.Instance.SaveNoteVariable("notebook_glasshouse_mark", 0);
                    break;

                case BtnTag.MUSIC_ITEM:
                    // The slot number maps to the sprite on the current page. On music page 1,
                    // slot 3 gives index 1 * 4 + 3 - 1 = 6, and the full sprite name is handed to
                    // the detail window.
                    notebookObject = new NotebookObject();
                    notebookObject.name = musicSprites[musicPage * 4 + arg - 1].name;
                    var music_detail = UIController.Instance.OpenWindow<UIMusicDetail>(PrefabPath.UI_Notebook_Music_Detail, notebookObject);
                    if (music_detail == null)
                    {
                        // The detail prefab could not be opened from the path, so it is loaded
                        // from a bundle. The dot and stored state are cleared only after that
                        // window opens.
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Notebook_Music_DetailAB, (Bundle bundle) =>
                        {
                            var prefab = bundle.LoadAsset<GameObject>("UIMusicDetail");
                            UIController.Instance.OpenWindow<UIMusicDetail>(prefab, notebookObject);
                            musicItemBtnList[arg - 1].GetComponentByPath<Image>("Image").gameObject.SetActive(false);

                            var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_music");
                            string res = null;
                            if (o == null)
                            {
                                res = PlayerPrefs.GetString("notebook_music", "{}");
                            }
                            else
                            {
                                res = (string)o;
                            }

                            var json = JSON.Parse(res).AsObject;
                            // Only an existing key is rewritten to 0. A locked or missing entry is
                            // never added to the map, which keeps checkButton's locked state
                            // intact.
                            if (json[musicSprites[musicPage * 4 + arg - 1].name.Split('_')[0]] != null)
                            {
                                json[musicSprites[musicPage * 4 + arg - 1].name.Split('_')[0]] = 0;
                                // The updated JSON is written to both PlayerPrefs and the note
                                // variable, so whichever store is read next sees the viewed state.
                                PlayerPrefs.SetString("notebook_music", json.ToString());
                                PlayerInfoController.Instance.SaveNoteVariable("notebook_music", json.ToString());
                            }
                        });
                    }
                    else
                    {
                        // The prefab opened directly, so the slot's dot and the "notebook_music"
                        // entry are cleared at once, using the same key-before-'_' rule as
                        // SetMusicSprite.
                        musicItemBtnList[arg - 1].GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                        var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_music");
                        string res = null;
                        if (o == null)
                        {
                            res = PlayerPrefs.GetString("notebook_music", "{}");
                        }
                        else
                        {
                            res = (string)o;
                        }

                        var json = JSON.Parse(res).AsObject;
                        if (json[musicSprites[musicPage * 4 + arg - 1].name.Split('_')[0]] != null)
                        {
                            json[musicSprites[musicPage * 4 + arg - 1].name.Split('_')[0]] = 0;
                            PlayerPrefs.SetString("notebook_music", json.ToString());
                            PlayerInfoController.Instance.SaveNoteVariable("notebook_music", json.ToString());
                        }

                    }
                    break;

                case BtnTag.DATE_ITEM:
                    notebookObject = new NotebookObject();
                    notebookObject.name = dateSprites[datePage * 6 + arg - 1].name;
                    // The date cleanup is built once as a delegate, so the direct path and the
                    // bundle path run the same code. It hides the dot and rewrites the postcard's
                    // entry to 0 when present.
                    UnityAction onComplete = () =>
                    {
                        dateItemBtnList[arg - 1].GetComponentByPath<Image>("Image").gameObject.SetActive(false);
                        var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_date");
                        string res = null;
                        if (o == null)
                        {
                            res = PlayerPrefs.GetString("notebook_date", "{}");
                        }
                        else
                        {
                            res = (string)o;
                        }

                        var json = JSON.Parse(res).AsObject;
                        // Date entries are keyed by the full sprite name, matching the key that
                        // SetDateSprite passes to checkButton.
                        if (json[dateSprites[datePage * 6 + arg - 1].name] != null)
                        {
                            json[dateSprites[datePage * 6 + arg - 1].name] = 0;
                            PlayerPrefs.SetString("notebook_date", json.ToString());
                            PlayerInfoController.Instance.SaveNoteVariable("notebook_date", json.ToString());
                        }
                    };
                    var date_detail = UIController.Instance.OpenWindow<UIDateDetail>(PrefabPath.UI_Notebook_Date_Detail, notebookObject);
                    if (date_detail == null)
                    {
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Notebook_Date_DetailAB, (Bundle bundle) =>
                        {
                            var prefab = bundle.LoadAsset<GameObject>("UIDateDetail");
                            UIController.Instance.OpenWindow<UIDateDetail>(prefab, notebookObject);
                            onComplete();
                        });
                    }
                    else
                    {
                        onComplete();
                    }
                    break;

                case BtnTag.DATE_PAGE_LEFT:
                    if (datePage > 0)
                    {
                        datePage--;
                        SetDateSprite();
                    }
                    break;

                case BtnTag.DATE_PAGE_RIGHT:
                    // Bounds match SetDateSprite. The page advances only while another page of
                    // dateSprites exists.
                    if (datePage + 1 < Mathf.Ceil(dateSprites.Length / 6f))
                    {
                        datePage++;
                        SetDateSprite();
                    }
                    break;

                case BtnTag.MUSIC_PAGE_LEFT:
                    if (musicPage > 0)
                    {
                        musicPage--;
                        SetMusicSprite();
                    }
                    break;

                case BtnTag.MUSIC_PAGE_RIGHT:
                    // Ceil(Length / 4) is the music page count. With 8 sprites, page 1 cannot
                    // advance, because 2 < 2 is false.
                    if (musicPage + 1 < Mathf.Ceil(musicSprites.Length / 4f))
                    {
                        musicPage++;
                        SetMusicSprite();
                    }
                    break;

                case BtnTag.GIRLFRIEND_PAGE_LEFT:
                    if (girlFriendPage > 0)
                    {
                        girlFriendPage--;
                        SetGirlFriendSprite();
                    }
                    break;

                case BtnTag.GIRLFRIEND_PAGE_RIGHT:
                    {
                        // The unlock count is not cached in a field, so it is re-read here to
                        // bound paging by the current stored value. The braces keep these locals
                        // out of the switch's shared scope.
                        var o = PlayerInfoController.Instance.LoadNoteVariable("notebook_girlfriend");
                        int res = 0;
                        if (o == null)
                        {
                            res = PlayerPrefs.GetInt("notebook_girlfriend", 0);
                        }
                        else
                        {
                            res = (int)o;
                        }

                        if (girlFriendPage + 1 < Mathf.Ceil((float)res / 2f))
                        {
                            girlFriendPage++;
                            SetGirlFriendSprite();
                        }
                        break;
                    }

                case BtnTag.GLASSHOUSE_PAGE_LEFT:
                    if (glassHousePage > 0)
                    {
                        glassHousePage--;
                        SetGlassHouseSprite();
                    }
                    break;

                case BtnTag.GLASSHOUSE_PAGE_RIGHT:
                    // Re-reads the glass house unlock count the same way, to bound the next page.
                    var o1 = PlayerInfoController.Instance.LoadNoteVariable("notebook_glasshouse");
                    int res1 = 0;
                    if (o1 == null)
                    {
                        res1 = PlayerPrefs.GetInt("notebook_glasshouse", 0);
                    }
                    else
                    {
                        res1 = (int)o1;
                    }

                    if (glassHousePage + 1 < Mathf.Ceil((float)res1 / 2f))
                    {
                        glassHousePage++;
                        SetGlassHouseSprite();
                    }
                    else
                    {
                        // When no further page exists, this disables the Button component itself
                        // rather than its interactable flag. Nothing in this class sets it back to
                        // enabled.
                        Button button = this.GetComponentByPath<UnityEngine.UI.Button>("TabGroup/GlassHouseTab/PageBtnList/RightRead");
                        button.enabled = false;
                    }
                    break;
            }
        }
    }
}
