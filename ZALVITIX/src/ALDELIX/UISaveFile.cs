/*
 * Drives a paged save/load slot screen that shows twelve slots six at a time across two pages,
 * binding each on-screen cell to a slot by page offset. InitWindow wires the buttons and builds
 * the twelve default slot records. It then merges SaveManager's stored save points into those
 * records and redraws the cells. The static Type decides whether a cell click saves into a slot or
 * loads from it, and it must be set before the window opens. Locked slots lead to a purchase
 * prompt whose success callback persists the unlock flag and refreshes, and hasSaved allows at
 * most one save per opening.
 */
namespace ALDELIX
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Fungus;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// State lives in two lists: itemList holds the six reusable cells of one page, and dataList
    /// holds the twelve slot records; cell i on page p shows dataList[(p - 1) * 6 + i].
    /// </summary>
    public class UISaveFile : UIWindow
    {
        /// <summary>
        /// Sets the length of dataList and, divided by the per-page count, the page count: 12 / 6
        /// gives 2 pages.
        /// </summary>
        private const int SAVE_POINTS_AMOUNT = 12; // 档位总数，10个常规档+1个自动存档档+1个临时存档

        /// <summary>
        /// Must match the six cell paths in InitBtn, since the cell loop indexes that array and the
        /// slot offset in OnClickSavePointItem multiplies by this value.
        /// </summary>
        private const int SAVE_POINTS_AMOUNT_PER_PAGE = 6; // 单页档位数，3列2行

        #region modle切片控件类
        /// <summary>
        /// References to the widgets of one on-screen cell, filled once in InitBtn and reused for
        /// every page.
        /// </summary>
        class SaveFileItem
        {
            public Button itemButton;
            public Image pictureReader;
            public Image placeHoldReader;
            public Image nodataReader;
            public Image lockReader;
            public Text saveNameReader;
            public Text saveTimeReader;
        }
        #endregion

        #region 切片UI数据类
        /// <summary>
        /// Display state of one slot. UpdateItemsUI chooses what to draw from sprite, so a slot
        /// with no loaded screenshot is drawn as a placeholder even when dataIsNull is false.
        /// </summary>
        class SaveFileData
        {
            public Sprite sprite;
            public string name;
            public string time;

            /// <summary>
            /// isFixed marks the slot that refuses manual saves; isFree marks slots whose lock
            /// never depends on the purchase flag.
            /// </summary>
            public bool isFixed;
            public bool isFree;
            public bool isLock = true; // 所有档默认是锁着的
            public bool dataIsNull = true; // 所有档默认是空档
        }
        #endregion

        #region 按钮枚举
        /// <summary>
        /// Keys passed to BtnOnClick; only BTN_DATA_ITEM carries an extra argument, the cell index
        /// 0-5.
        /// </summary>
        private enum BtnTag 
        {
            BTN_LEFT_RETURN = 1,
            BTN_PAGE_LEFT = 2,
            BTN_PAGE_RIGHT = 3,
            BTN_DATA_ITEM = 4
        }
        #endregion 

        #region 档位枚举
        public enum OpenWindowType
        {
            SAVE = 0,
            LOAD = 1
        }
        #endregion

        public Chapter ChapterInfo { get; set; } // 当前章节数据

        /// <summary>
        /// Static, so the mode is shared by every instance and outlives any single window; it must
        /// be set through Type before opening, and it is read on every cell click.
        /// </summary>
        private static OpenWindowType openWindowType = OpenWindowType.LOAD; // 默认使用场景为读档

        public static OpenWindowType Type 
        {
            get { return openWindowType; }
            set { openWindowType = value; }
        }

        private List<SaveFileItem> itemList; // UI归类：切片数组

        private List<SaveFileData> dataList; // 数据模拟

        private int savePage = 1; // 当前页码，默认第1页

        private Button page_left;
        private Button page_right;

        /// <summary>
        /// Recomputed on each read: Ceil(12 / 6.0) = 2, whereas 13 slots would give Ceil(2.17) = 3.
        /// </summary>
        private int PageAmount 
        {
            get { return (int)Mathf.Ceil((float)SAVE_POINTS_AMOUNT / (float)SAVE_POINTS_AMOUNT_PER_PAGE); } // Ceil向上取整，例如该函数传1/2时，值为1
        }

        protected override void InitWindow(object arg = null)
        {
            DebugUtil.Debug("savefile");

            // The font is first looked up in Resources. If it is absent, it comes from an asset
            // bundle and is applied in the load callback, so the texts keep their current font
            // until the bundle arrives.
            Font font = Resources.Load<Font>("Fonts/optimized");
            if(font == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) => {
                    font = bundle.LoadAsset<Font>("optimized");

                    var textArr = this.transform.GetComponentsInChildren<Text>();
                    for (int i = 0; i < textArr.Length; i++)
                    {
                        textArr[i].font = font;
                        // In both branches, every Text in the window also grows 10 units taller
                        // when the font is swapped.
                        textArr[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10);
                    }
                }, null, false);
            }
            else
            {
                var textArr = this.transform.GetComponentsInChildren<Text>();
                for (int i = 0; i < textArr.Length; i++)
                {
                    textArr[i].font = font;
                    textArr[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10);
                }
            }

            // InitBtn also calls InitData, so dataList exists before the first redraw below. That
            // redraw sees no sprites, so page 1 shows no-data placeholders for slots 0-3 and lock
            // placeholders for slots 4-5.
            InitBtn();

            UpdateItemsUI();

            savePage = 1;

            // Page 1 of 2 leaves the left arrow disabled and the right arrow enabled.
            UpdateTurnPageButtons(savePage);

            // Only at this step are stored save points merged in and the cells redrawn with
            // screenshots.
            UpdateDataAndUI();

            // Resets the one-save-per-opening guard that OnClickSavePointItem checks in save mode.
            this.hasSaved = false;
        }

        /// <summary>
        /// 场景按钮逻辑初始化
        /// </summary>
        private void InitBtn()
        {
            // The back button, page arrows and cells are looked up by path; a missing back or
            // arrow button is skipped, and a missing cell button gets no listener.
            Button backReader = this.GetComponentByPath<Button>("BackReader");
            if (backReader != null)
            {
                backReader.onClick.AddListener(() =>
                {
                    BtnOnClick(BtnTag.BTN_LEFT_RETURN);
                });
            }

            // Cell paths in row-major order, so cell indices 0-2 are the top row and 3-5 the
            // bottom row.
            string[] buttons = new string[]
            {
                "SaveFileList/LeftTopReader",
                "SaveFileList/MidTopReader",
                "SaveFileList/RightTopReader",
                "SaveFileList/LeftBottomReader",
                "SaveFileList/MidBottomReader",
                "SaveFileList/RightBottomReader"
            };

            itemList = new List<SaveFileItem>();
            for (int i = 0; i < SAVE_POINTS_AMOUNT_PER_PAGE; ++i)
            {
                SaveFileItem item = new SaveFileItem();

                item.itemButton = this.GetComponentByPath<Button>(buttons[i]);
                // Copies i so that each listener keeps its own cell index rather than sharing the
                // loop variable, which would end at 6.
                int index = i;
                item.itemButton?.onClick.AddListener(() =>
                {
                    BtnOnClick(BtnTag.BTN_DATA_ITEM, index);
                });
                item.pictureReader = this.GetComponentByPath<Image>(buttons[i] + "/Image/PictureReader");
                item.placeHoldReader = this.GetComponentByPath<Image>(buttons[i] + "/Image/PlaceHoldReader");
                item.nodataReader = this.GetComponentByPath<Image>(buttons[i] + "/Image/PlaceHoldReader/NoDataReader");
                item.lockReader = this.GetComponentByPath<Image>(buttons[i] + "/Image/PlaceHoldReader/LockReader");

                item.saveNameReader = this.GetComponentByPath<Text>(buttons[i] + "/Image/SaveNameReader");

                item.saveTimeReader = this.GetComponentByPath<Text>(buttons[i] + "/Image/SaveTimeReader");

                itemList.Add(item);
            }

            page_left = this.GetComponentByPath<Button>("PageReaderList/LeftReader");
            if (page_left != null)
            {
                page_left.onClick.AddListener(() =>
                {
                    BtnOnClick(BtnTag.BTN_PAGE_LEFT);
                });
            }


            page_right = this.GetComponentByPath<Button>("PageReaderList/RightReader");
            if (page_right != null)
            {
                page_right.onClick.AddListener(() =>
                {
                    BtnOnClick(BtnTag.BTN_PAGE_RIGHT);
                });
            }

            // dataList is built here, so calling InitBtn also resets every slot record to its
            // defaults.
            InitData();
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        private void InitData()
        {
            // Slot 0 is the fixed slot, slots 1-3 are free and open, and slots 4-11 stay locked
            // until the purchase flag is set; every slot starts empty with placeholder name and
            // time text.
            dataList = new List<SaveFileData>();

            for (int i = 0; i < SAVE_POINTS_AMOUNT; ++i)
            {
                SaveFileData data = new SaveFileData();

                if (i == 0)
                {
                    data.isFixed = true;
                    data.isLock = false;
                    data.isFree = true;
                    data.name = "固定档位";
                }
                else if (i < 4)
                {
                    data.isLock = false;
                    data.isFree = true;
                    data.name = "测试案例";
                }
                else
                {
                    data.isLock = true;
                    data.isFree = false;
                    data.name = "测试案例";
                }

                data.dataIsNull = true;
                data.time = "2018.09.25   14:28:32";

                dataList.Add(data);
            }
        }
        /// <summary>
        /// 更新数据和UI
        /// </summary>
        private void UpdateDataAndUI()
        {
            UpdateItemsData();
            UpdateItemsUI();
        }

        /// <summary>
        /// Merges SaveManager's stored save points into dataList by slot index; it does not redraw,
        /// so UpdateItemsUI must follow it.
        /// </summary>
        private void UpdateItemsData()
        {
            // 获取储存的数据
            List<SavePointData> localDatas = COMSingleton<SaveManager>.Instance.DecodeAllSavePoints(); // 获取应用存储中所有档位数据
            int localSavePointsCount = 0;
            Dictionary<int, SavePointData> localSaveDatas = null;
            // A null or empty result leaves localSaveDatas null, and every unlocked slot is then
            // marked empty.
            if (localDatas != null && localDatas.Count > 0)
            {
                localSavePointsCount = localDatas.Count;
                localSaveDatas = new Dictionary<int, SavePointData>();
                for (int i = 0; i < localDatas.Count; ++i)
                {
                    SavePointData item = localDatas[i];
                    // When two stored entries share a slot index, the first one in the list is
                    // kept.
                    if (localSaveDatas.ContainsKey(item.SavePointIndex) == false)
                    {
                        localSaveDatas.Add(item.SavePointIndex, item);
                    }
                }
            }

            // 将存储的数据遍历赋值（是否为空、图片名称、时间）

            for (int i = 0; i < dataList.Count; ++i)
            {
                var data = dataList[i];

                // Free slots keep the lock state set in InitData, while the rest follow the
                // player's purchase flag on every refresh; this is where an unlock takes effect.
                if ((!data.isFree))
                {
                    data.isLock = !COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo().hasUnlockedSavePoints;
                }

                // Locked slots are skipped entirely and keep their earlier data. Unlocked slots
                // are reset to empty and filled only when a stored entry exists for index i.
                if (!data.isLock)
                {
                    data.dataIsNull = true;
                    if (localSaveDatas != null && localSaveDatas.ContainsKey(i))
                    {
                        SavePointData item = localSaveDatas[i];
                        // The screenshot file name is the save key plus .png, inside the folder
                        // that SaveManager reports for that key.
                        string path = COMSingleton<SaveManager>.Instance.GetSavePointPath(item.SavePointKey) + item.SavePointKey + ".png"; // 要读取的图片的路径
                        // If loading fails, the sprite stays as it was, but the next lines still
                        // mark the slot as filled and copy its name and description.
                        LoadScreenshot(data, path);
                        data.dataIsNull = false;
                        data.name = item.SavePointName;
                        data.time = item.SavePointDescription;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the whole file into memory and turns it into a sprite on the slot record; any
        /// exception is logged and leaves the record's sprite unchanged.
        /// </summary>
        private void LoadScreenshot(SaveFileData saveFileData, string path)
        {
            try
            {
                FileStream filestream = new FileStream(path, FileMode.Open, FileAccess.Read);
                filestream.Seek(0, SeekOrigin.Begin);
                byte[] binarydata = new byte[filestream.Length];
                filestream.Read(binarydata, 0, (int)filestream.Length);
                filestream.Close();
                filestream.Dispose();
                filestream = null;
                int width = 300;
                int height = 200;
                // 300x200 is only the starting size: LoadImage resizes the texture to the decoded
                // image, and the sprite rectangle below uses that resulting size.
                Texture2D tex = new Texture2D(width, height);
                tex.LoadImage(binarydata);
                Rect recttemp = new Rect(0, 0, tex.width, tex.height);
                Vector2 pivot = new Vector2(0.5f, 0.5f);
                // 利用图片字节流数据生成一个精灵图片
                Sprite photo = Sprite.Create(tex, recttemp, pivot);
                saveFileData.sprite = photo;
            }
            catch (Exception e)
            {
                Debug.LogError("捕捉到异常！！！加载本地截图======" + path + "=========error=======" + e.Message);
            }
        }
        /// <summary>
        /// Redraws the six cells from the current page's slice of dataList; for example, page 2,
        /// cell 3 reads dataList[(2 - 1) * 6 + 3] = dataList[9].
        /// </summary>
        private void UpdateItemsUI()
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                // Without a sprite, the name and time texts are hidden, and the placeholder shows
                // the lock icon for locked slots or the no-data icon otherwise.
                if (dataList[(savePage - 1) * itemList.Count + i].sprite == null)
                {// 【见SaveFileData类】isLock和IsNull状态下 都应该为TextureNoData
                    itemList[i].pictureReader.enabled = false;
                    itemList[i].placeHoldReader.enabled = true;
                    if (dataList[(savePage - 1) * itemList.Count + i].isLock)
                    {
                        itemList[i].nodataReader.enabled = false;
                        itemList[i].lockReader.enabled = true;
                    }
                    else
                    {
                        itemList[i].nodataReader.enabled = true;
                        itemList[i].lockReader.enabled = false;
                    }
                    itemList[i].saveNameReader.enabled = false;
                    itemList[i].saveTimeReader.enabled = false;
                }
                else
                {
                    itemList[i].pictureReader.enabled = true;
                    itemList[i].placeHoldReader.enabled = false;

                    itemList[i].pictureReader.sprite = dataList[(savePage - 1) * itemList.Count + i].sprite;
                    itemList[i].saveNameReader.enabled = true;
                    itemList[i].saveTimeReader.enabled = true;

                    itemList[i].saveNameReader.text = dataList[(savePage - 1) * itemList.Count + i].name;
                    itemList[i].saveTimeReader.text = dataList[(savePage - 1) * itemList.Count + i].time;
                }
            }
        }

        /// <summary>
        /// Only validates the page and refreshes the arrows; it neither changes savePage nor
        /// redraws cells, so callers must do both first.
        /// </summary>
        private void TurnToPage(int page)
        {
            if (page < 1 || page > PageAmount) // 页码范围错误，不翻页
            {
                return;
            }

            UpdateTurnPageButtons(page);
        }

        /// <summary>
        /// Sets the arrows by position: page 1 of 2 turns left off and right on, and page 2 of 2
        /// turns left on and right off; the final branch is reached only with three or more pages.
        /// </summary>
        private void UpdateTurnPageButtons(int page)
        {
            if (PageAmount == 1) // 若只有一页，则按钮无法使用
            {
                page_left.interactable = false;
                page_right.interactable = false;
            }
            else if (PageAmount > 1)
            {
                if (page == 1) // 若是第一页，左翻页按钮无法使用，右翻页按钮可以使用（因为总页数至少为2）
                {
                    page_left.interactable = false;
                    page_right.interactable = true;
                }
                else if (page == PageAmount) // 若是最后一页（非第一页），左翻页按钮可以使用，右翻页按钮不能使用
                {
                    page_left.interactable = true;
                    page_right.interactable = false;
                }
                else // 非首页和尾页，左右翻页按钮都能用
                {
                    page_left.interactable = true;
                    page_right.interactable = true;
                }
            }
        }

        #region 所有按钮点击回调函数
        /// <summary>
        /// Single dispatcher for every listener added in InitBtn; arg is meaningful only for
        /// BTN_DATA_ITEM.
        /// </summary>
        private void BtnOnClick(BtnTag btnTag, int arg = -1)
        {
            switch (btnTag)
            {
                case BtnTag.BTN_LEFT_RETURN:
                    // Leaving through the back button discards the temporary screenshot before the
                    // window closes.
                    COMSingleton<SaveManager>.Instance.DeleteTemporaryScreenshot();
                    UIController.Instance.CloseCurrentWindow();

                    break;
                case BtnTag.BTN_DATA_ITEM:
                    OnClickSavePointItem(arg);

                    break;
                case BtnTag.BTN_PAGE_LEFT:
                    // The bounds check keeps savePage within 1..PageAmount, and the cells are
                    // redrawn before TurnToPage updates the arrows.
                    if (savePage > 1)
                    {
                        --savePage;
                        UpdateItemsUI();
                        TurnToPage(savePage);
                    }

                    break;
                case BtnTag.BTN_PAGE_RIGHT:
                    if (savePage < PageAmount)
                    {
                        ++savePage;
                        UpdateItemsUI();
                        TurnToPage(savePage);
                    }

                    break;
            }
        }
        #endregion 
        /// <summary>
        /// index is the cell 0-5, and adding the page offset gives the slot; for example, cell 1 on
        /// page 2 is slot 1 + 6 = 7.
        /// </summary>
        private void OnClickSavePointItem(int index)
        {
            int savePointIndex = index + (savePage - 1) * SAVE_POINTS_AMOUNT_PER_PAGE;
            SaveFileData data = dataList[savePointIndex];

            switch (openWindowType)
            {
                case OpenWindowType.SAVE:
                    // Save mode checks in a fixed order: the fixed slot first, then the lock, then
                    // the one-save guard, and finally empty versus overwrite.
                    if (data.isFixed)
                    {
                        // OpenPopup by prefab path may return null; in that case the popup is
                        // opened from an asset bundle, and its text is set in the load callback
                        // instead.
                        UIGenericPopup genericPopup = UIController.Instance.OpenPopup<UIGenericPopup>(PrefabPath.UI_Generic_Popup, null, null, null);
                        if(genericPopup == null)
                        {
                            Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Generic_PopupAB, (bundle) => {
                                var popup = bundle.LoadAsset<GameObject>("UIGenericPopup");
                                UIController.Instance.OpenPopup<UIGenericPopup>(popup).SetTitleAndContent(string.Empty, "自动存档档位，不支持手动存档。");
                            }, null, true);
                        }
                        else
                        {
                            genericPopup.SetTitleAndContent(string.Empty, "自动存档档位，不支持手动存档。");
                        }
                        return;
                    }
                    if (data.isLock)
                    {
                        OnClickLockedSavePointItem();
                        return;
                    }

                    // Only one save is allowed per opening of the window; hasSaved is cleared
                    // again in InitWindow.
                    if (this.hasSaved)
                    {
                        UIGenericPopup genericPopup = UIController.Instance.OpenPopup<UIGenericPopup>(PrefabPath.UI_Generic_Popup, null, null, null);
                        if (genericPopup == null)
                        {
                            Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Generic_PopupAB, (bundle) => {
                                var popup = bundle.LoadAsset<GameObject>("UIGenericPopup");
                                UIController.Instance.OpenPopup<UIGenericPopup>(popup).SetTitleAndContent(string.Empty, "你已存档，不可重复存档。");
                            }, null, true);
                        }
                        else
                        {
                            genericPopup.SetTitleAndContent(string.Empty, "你已存档，不可重复存档。");
                        }
                        return;
                    }

                    // Empty slots are saved at once, while filled slots ask for confirmation and
                    // save only from the Yes action.
                    if (data.dataIsNull)
                    {
                        this.HandleSave(savePointIndex);
                    }
                    else
                    {
                        UIGenericPopup genericPopup = UIController.Instance.OpenPopup<UIGenericPopup>(PrefabPath.UI_Generic_Popup, null, null, null);
                        if (genericPopup == null)
                        {
                            Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Generic_PopupAB, (bundle) => {
                                var popup = bundle.LoadAsset<GameObject>("UIGenericPopup");
                                // Reassigns the captured local, so the mode, text and Yes action
                                // below apply to the popup created from the bundle.
                                genericPopup = UIController.Instance.OpenPopup<UIGenericPopup>(popup);
                                genericPopup.PopupMode = UIGenericPopup.Mode.YesOrNo;
                                genericPopup.SetTitleAndContent(string.Empty, "是否覆盖存档？");
                                genericPopup.SetYesButtonAction(() => {
                                    this.HandleSave(savePointIndex);
                                });
                            }, null, true);
                        }
                        else
                        {
                            genericPopup.PopupMode = UIGenericPopup.Mode.YesOrNo;
                            genericPopup.SetTitleAndContent(string.Empty, "是否覆盖存档？");
                            genericPopup.SetYesButtonAction(() => {
                                this.HandleSave(savePointIndex);
                            });
                        }
                    }


                    break;
                case OpenWindowType.LOAD:
                    // Load mode has no fixed-slot check, so slot 0 can be loaded like any other
                    // unlocked slot.
                    if (data.isLock)
                    {
                        OnClickLockedSavePointItem();
                        return;
                    }

                    if (data.dataIsNull)
                    {
                        UIGenericPopup genericPopup = UIController.Instance.OpenPopup<UIGenericPopup>(PrefabPath.UI_Generic_Popup, null, null, null);
                        if (genericPopup == null)
                        {
                            Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Generic_PopupAB, (bundle) => {
                                var popup = bundle.LoadAsset<GameObject>("UIGenericPopup");
                                UIController.Instance.OpenPopup<UIGenericPopup>(popup).SetTitleAndContent(string.Empty, "当前档位是空的。");
                            }, null, true);
                        }
                        else
                        {
                            genericPopup.SetTitleAndContent(string.Empty, "当前档位是空的。");
                        }
                    }
                    else
                    {
                        // Background music is stopped before the save point loads, and the
                        // temporary screenshot is removed before the window closes.
                        COMSingleton<AudioSourceController>.Instance.StopBgMusic();
                        COMSingleton<SaveManager>.Instance.LoadSavePoint(savePointIndex, true);

                        COMSingleton<SaveManager>.Instance.DeleteTemporaryScreenshot();

                        UIController.Instance.CloseCurrentWindow();
                    }
                    break;
            }
        }

        /// <summary>
        /// Set only by HandleSave and cleared only by InitWindow.
        /// </summary>
        private bool hasSaved; // 标记本次打开界面后是否存档过
        private void HandleSave(int index)
        {
            // ChapterInfo must be assigned before any save, because its chapterId is read here;
            // the refresh that follows reloads every slot from storage so the cell shows the new
            // screenshot.
            COMSingleton<SaveManager>.Instance.Save(this.ChapterInfo.chapterId, index, true);
            this.UpdateDataAndUI();

            this.hasSaved = true;
        }
        private void OnClickLockedSavePointItem()
        {
            // Unlock price, shown in the prompt and passed to the purchase call.
            int dataAmount = 30;
            string dataStr = string.Format("只需{0}星钻，即可解锁全部档位哟！", dataAmount);
            // Only a success callback is passed; the failure callback is null.
            GameManager.getInstance().BuyDataForNative(dataStr, 0, dataAmount, (str) =>
            {
                UnlockSavePoints();
            }, (System.Action<string>)null);
        }

        /// <summary>
        /// Sets the purchase flag, persists the player info, then refreshes, during which
        /// UpdateItemsData reads the flag and unlocks slots 4-11.
        /// </summary>
        private void UnlockSavePoints()
        {
            PlayerInfo playerInfo = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo();
            playerInfo.hasUnlockedSavePoints = true; // 档位全部解锁
            COMSingleton<PlayerInfoController>.Instance.RecordPlayerInfo(null);

            UpdateDataAndUI();
        }
    }
}
