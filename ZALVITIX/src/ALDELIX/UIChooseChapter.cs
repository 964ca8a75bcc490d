/*
 * Shows a chapter-selection screen with a paged grid of chapter items on the left and one
 * chapter's details on the right. InitPage, OnEnable and Show each read the player's progress
 * chapter id, take that chapter from the list returned by PlayerInfoController, find the page that
 * holds it and refresh one or both sides. Paging goes through OnClick, which moves currentPage and
 * calls TurnToPage; TurnToPage fills the item slots and swaps each arrow button for its grey
 * placeholder at the ends. The Read button either asks for a purchase through GameManager or, for
 * an unlocked chapter, loads the chapter scene and opens the reader page.
 */
using System.Collections.Generic;
using ZaltaVik;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
/// <summary>
    /// 选择章节界面。
    /// </summary>
    public class UIChooseChapter : UIPage
    {
        /// <summary>
        /// Only Return is numbered explicitly; Previous, Next and Read follow as 2, 3 and 4.
        /// </summary>
        private enum ButtonTag : int
        {
            Return = 1,
            Previous,
            Next,
            Read,
        }

        /// <summary>
        /// Item treated as the current selection; UpdateRight refreshes its title before replacing
        /// it, and UpdatePage sets it to the progress chapter's item only while it is still null.
        /// </summary>
        public ChapterSelectItem _chapterSelectItem;
        [SerializeField]
        private Button btnReturn;
        [SerializeField]
        private Button btnPrevious;
        [SerializeField]
        private Button btnNext;
        [SerializeField]
        private Button btnRead;
        [SerializeField]
        private GameObject goPreviousGrey;
        [SerializeField]
        private GameObject goNextGrey;
        [SerializeField]
        private Text textPages;
        [SerializeField]
        private Image chapterbg;
        [SerializeField]
        private Text textChapterId;
        [SerializeField]
        private Text textChapterTitle;
        [SerializeField]
        private Text textChapterIntro;
        /// <summary>
        /// Fixed pool of item slots reused on every page; its length is the page size in all paging
        /// maths.
        /// </summary>
        [SerializeField]
        private ChapterSelectItem[] chapterSelectItem;

        int currentPage = 1;
        /// <summary>
        /// Fetches the chapter list on first use if InitPage has not yet filled it. For example, 10
        /// chapters and 4 slots give ceil(10 / 4.0) = 3 pages.
        /// </summary>
        private int PageAmount
        {
            get
            {
                if (chapters == null)
                {
                    chapters = PlayerInfoController.Instance.GetChapters();
                }

                return (int)Mathf.Ceil(chapters.Count / (float)chapterSelectItem.Length);
            }
        }
        private Chapter _chapter;
        private Image loadIamge;
        private List<Chapter> chapters;

        /// <summary>
        /// Does nothing until the chapter list has been loaded, so the first enable before any list
        /// fetch is skipped.
        /// </summary>
        protected void OnEnable()
        {
            if(chapters != null)
            {
                int progressId = PlayerInfoController.Instance.GetPlayerInfo().playerChapter.chapterId;//玩家进度
                // The progress id is used as a 1-based index, so it must lie between 1 and the
                // chapter count and match the list order.
                _chapter = chapters[progressId - 1];

                // The page is derived from the chapter id. For example, chapter 5 with 4 slots
                // gives ceil(5 / 4.0) = 2.
                currentPage = Mathf.CeilToInt( (float)_chapter.chapterId / (float)chapterSelectItem.Length);

                TurnToPage(currentPage);
                UpdateRight(_chapter);
            }
            
        }
        
        protected override void InitPage(object args = null)
        {
            chapters = PlayerInfoController.Instance.GetChapters();
            // This label uses the starting currentPage of 1; TurnToPage later rewrites it with the
            // page computed below.
            textPages.text = currentPage + "/" + PageAmount;
            InitButtons();
            // OnOpenPage runs after the page opens and calls TurnToPage, which also sets the arrow
            // buttons; UpdatePage below fills only the slots.
            AfterOpen.AddListener(OnOpenPage);

            int progressId = PlayerInfoController.Instance.GetPlayerInfo().playerChapter.chapterId;//玩家进度
            _chapter = chapters[progressId - 1];

            currentPage = Mathf.CeilToInt((float)_chapter.chapterId / (float)chapterSelectItem.Length);
            UpdatePage(currentPage);

            // The font comes from Resources first, with an asset-bundle load as the fallback.
            Font font = Resources.Load<Font>("Fonts/optimized");
            if (font == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) =>
                {
                    font = bundle.LoadAsset<Font>("optimized");

                    // Only Text components that are children when the bundle callback runs receive
                    // the font.
                    foreach (var item in transform.GetComponentsInChildren<Text>())
                    {
                        item.font = font;
                    }
                });
            }
            else
            {
                foreach (var item in transform.GetComponentsInChildren<Text>())
                {
                    item.font = font;
                }
            }
            UpdateRight(_chapter);
        }

        /// <summary>
        /// The cast throws if the loaded object is not a Texture2D. The sprite covers the whole
        /// texture with a centred pivot, and the image is enabled only once it has a sprite.
        /// </summary>
        private void AssetAsyncLoadWithSpriteOnAssetLoadedUI(UnityEngine.Object obj, ZaltaVik.Asset asset, UnityEngine.UI.Image image)
        {
            var texture = (Texture2D)obj;

            Sprite temSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            image.sprite = temSprite;
            image.enabled = true;
        }

        /// <summary>
        /// 打开界面时的回调。
        /// </summary>
        private void OnOpenPage()
        {
            // 弹出章节选择界面时，一直停在当前章节界面。
            TurnToPage(currentPage);
        }

        /// <summary>
        /// 跳转到指定的页面。
        /// </summary>
        private void TurnToPage(int page)
        {
            // An out-of-range page is ignored, so the slots, buttons and label keep their last
            // state.
            if (page < 1 || page > PageAmount)
            {
                return;
            }

            UpdatePage(page);
            UpdateTurnPageButtons(page);

            // The label shows currentPage rather than page, so callers set currentPage before
            // calling.
            textPages.text = currentPage + "/" + PageAmount;
        }

        /// <summary>
        /// 根据不同的页面，隐藏或者显示不同的翻页按钮。
        /// </summary>
        private void UpdateTurnPageButtons(int page)
        {
            // With no chapters PageAmount is 0, and neither branch changes the buttons.
            if (PageAmount == 1)
            {
                ActivatePreviousButton(false);
                ActivateNextButton(false);
            }
            else if (PageAmount > 1)
            {
                if (page == 1)
                {
                    ActivatePreviousButton(false);
                    ActivateNextButton(true);
                }
                else if (page == PageAmount)
                {
                    ActivatePreviousButton(true);
                    ActivateNextButton(false);
                }
                else
                {
                    ActivatePreviousButton(true);
                    ActivateNextButton(true);
                }
            }
        }

       
        /// <summary>
        /// 获取指定的页面。
        /// </summary>
        private void UpdatePage(int page)
        {

            int progressId = PlayerInfoController.Instance.GetPlayerInfo().playerChapter.chapterId;//玩家进度

            // For example, on page 3 with 4 slots and 10 chapters, index is 8 and count is 2, so
            // GetRange(8, 2) fills two slots and hides the other two.
            int index = (page - 1) * chapterSelectItem.Length;
            int count = chapters.Count - index;
            if (count > chapterSelectItem.Length)
            {
                count = chapterSelectItem.Length;
            }
            List<Chapter> portionChapters = chapters.GetRange(index, count);
            for (int i = 0; i < chapterSelectItem.Length; i++)
            {
                ChapterSelectItem chapterItem = chapterSelectItem[i];
                if (i < portionChapters.Count)
                {
                    chapterItem.gameObject.SetActive(true);
                    chapterItem.UpdateItem(portionChapters[i]);
                }
                else
                {
                    chapterItem.gameObject.SetActive(false);
                }

                // Only the first match is kept, and only while no item is selected, so a selection
                // made by a click is not overwritten when pages change.
                if(_chapterSelectItem == null && i < portionChapters.Count && portionChapters[i].chapterId == progressId)
                {
                    _chapterSelectItem = chapterItem;
                }
            }
        }

        /// <summary>
        /// 更新右边部分。
        /// </summary>
        public void UpdateRight(Chapter chapter, ChapterSelectItem item = null)
        {
            _chapter = chapter;

            // The background is found by chapter id. For example, chapter 3 uses
            // "ChapterBg/chapterbg3", with the same name used for the asset inside the bundle
            // fallback.
            string url = "ChapterBg/chapterbg" + chapter.chapterId;
            Sprite sprite = Resources.Load<Sprite>(url);
            if(sprite == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, url, (bundle) =>
                {
                    sprite = bundle.LoadAsset<Sprite>("chapterbg" + chapter.chapterId);
                    chapterbg.sprite = sprite;

                }, unLoad: true);
            }
            else
            {
                chapterbg.sprite = sprite;
            }

            textChapterId.text = chapter.id;
            textChapterTitle.text = chapter.title;
            textChapterIntro.text = chapter.introduction;

            // The previous selection refreshes its title before a new item, if one is given,
            // becomes the selection.
            if (_chapterSelectItem != null)
            {
                _chapterSelectItem.UpdateItemTitle();
            }
            if (item != null)
            {
                _chapterSelectItem = item;
            }
        }

       
        /// <summary>
        /// The real button and its grey placeholder are always toggled in opposite states, so one
        /// of the two is shown.
        /// </summary>
        private void ActivatePreviousButton(bool active)
        {
            btnPrevious.gameObject.SetActive(active);
            goPreviousGrey.SetActive(!active);
        }

        private void ActivateNextButton(bool active)
        {
            btnNext.gameObject.SetActive(active);
            goNextGrey.SetActive(!active);
        }

        private void InitButtons()
        {
            // Each button is wired only if it is assigned in the inspector, and all four route
            // into OnClick with their tag.
            if (btnReturn != null)
            {
                btnReturn.onClick.AddListener(() =>
                {
                    OnClick(ButtonTag.Return);
                });
            }

            if (btnPrevious != null)
            {
                btnPrevious.onClick.AddListener(() =>
                {
                    OnClick(ButtonTag.Previous);
                });
            }

            if (btnNext != null)
            {
                btnNext.onClick.AddListener(() =>
                {
                    OnClick(ButtonTag.Next);
                });
            }

            if (btnRead != null)
            {
                btnRead.onClick.AddListener(() =>
                {
                    OnClick(ButtonTag.Read);
                });
            }
        }

        public override void Show()
        {
            base.Show();
            Debug.Log("返回");

            // When the page is shown again, the right side resets to the progress chapter and the
            // slots are refilled for the page currently shown.
            int progressId = PlayerInfoController.Instance.GetPlayerInfo().playerChapter.chapterId;//玩家进度
            _chapter = chapters[progressId - 1];

            UpdateRight(_chapter);
            UpdatePage(currentPage);
        }

        private void OnClick(ButtonTag tag)
        {
            switch (tag)
            {
                case ButtonTag.Return:
                    UIController.Instance.BackToLastPage();
                    break;

                case ButtonTag.Previous:
                    // These bounds checks keep currentPage in range, so TurnToPage's own check
                    // does not reject the new page.
                    if (currentPage > 1)
                    {
                        currentPage--;
                        TurnToPage(currentPage);
                    }
                    break;

                case ButtonTag.Next:
                    if(currentPage < PageAmount)
                    {
                        currentPage++;
                        TurnToPage(currentPage);
                    }
                    break;

                case ButtonTag.Read:
                    
                    // A chapter that is neither free nor paid for goes to purchase; a free or paid
                    // chapter opens only if it is also unlocked, and otherwise the click does
                    // nothing.
                    if (!_chapter.isFree && !_chapter.hasPayed)
                    {
                        string PaymentWay;
                        string notice;
                        // The prompt names the currencies with non-zero prices. For example,
                        // keyPrice 5 and diaPrice 0 give "5星尘", and two non-zero prices list both;
                        // two zero prices also fall through to the combined text.
                        if (_chapter.keyPrice != 0 && _chapter.diaPrice == 0)
                        {
                            PaymentWay = _chapter.keyPrice + "星尘";
                        }
                        else if (_chapter.keyPrice == 0 && _chapter.diaPrice != 0)
                        {
                            PaymentWay = _chapter.diaPrice + "星钻";
                        }
                        else
                        {
                            PaymentWay = _chapter.keyPrice + "星尘或" + _chapter.diaPrice + "星钻";
                        }
                        notice = "是否花费" + PaymentWay + "购买此章节";
                        // On success the chapter is marked paid and unlocked, the player info is
                        // recorded, and the chapter loads; no failure callback is supplied.
                        GameManager.getInstance().BuyDataForNative(notice, _chapter.keyPrice, _chapter.diaPrice, (string dataStr) =>
                        {
                            _chapter.hasPayed = true;
                            _chapter.isUnlocked = true;
                            PlayerInfoController.Instance.RecordPlayerInfo(null);
                            LoadChapter();

                        }, (System.Action<string>)null);
                    }
                    else if (_chapter.isUnlocked)
                    {
                        LoadChapter();
                    }
                    break;
            }
        }

        private void LoadChapter()
        {

            // Background music stops before the chapter scene starts.
            COMSingleton<AudioSourceController>.Instance.StopBgMusic();
            UnityEngine.Events.UnityAction ac = () =>
            {
                // The callback looks up the object named "Flowchart", so the loaded scene must
                // contain one with a Fungus Flowchart component.
                Fungus.Flowchart afterFlow = GameObject.Find("Flowchart").GetComponent<Fungus.Flowchart>();
                PlayerManager.Instance.StopAndPlayFromTheBeginning(afterFlow);
            };

            // Scene names follow the pattern prefix plus chapter id. For example, chapter 3 loads
            // "ALDELIX_Chapter3".
            string chapterName = "ALDELIX_Chapter" + _chapter.chapterId;
            Singleton<AssetBundleTool>.Instance.LoadScene(chapterName, null, false, ac);

            UIReaderPage pageObj = UIController.Instance.OpenPage<UIReaderPage>(PrefabPath.UI_Reader_Page);
            // If OpenPage returns null, the reader prefab is loaded from its bundle and opened,
            // and ChapterInfo is set on that instance inside the callback.
            if (pageObj == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Reader_PageAB, (bundle) =>
                {
                    GameObject asset = bundle.LoadAsset<GameObject>("UIReaderPage");
                    UIController.Instance.OpenPage<UIReaderPage>(asset).ChapterInfo = _chapter;

                },unLoad:true);
            }
            else
            {
                pageObj.ChapterInfo = _chapter;
            }
            

            // Cached story review items are cleared so that the new chapter starts with an empty
            // review list.
            COMSingleton<StoryReviewManager>.Instance.ListCacheReviewItems.Clear();

            //章节阅读次数统计
            PELRIMEX.Adapter.PlatformInterfaceProvider.Interface.DataReport("avg_event_0034", CommonData.GetBookName(), _chapter.id, typeof(UIChooseChapter).Name);
        }
    }
}
