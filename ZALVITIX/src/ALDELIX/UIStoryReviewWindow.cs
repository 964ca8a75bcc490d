/*
 * Shows the cached story dialogue as a scrolling list. InitWindow instantiates one
 * UIStoryReviewItem per entry in StoryReviewManager's ListCacheReviewItems and hooks the return
 * button to close the window. It then applies the optimized font to every child Text and moves the
 * scroll view to its bottom end. SetChapterInfo is a separate setter for the header texts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIStoryReviewWindow : UIWindow
    {
        [SerializeField] private Text textChapterId;
        [SerializeField] private Text textChapterTitle;
        [SerializeField] private Button btnReturn;
        [SerializeField] private GameObject goContent;
        [SerializeField] private GameObject prefabStoryReviewItem;
        [SerializeField] private ScrollRect scrollRect;
        
        protected override void InitWindow(object arg = null)
        {
            DebugUtil.Debug("savefile", true);
            InitItems();
            // 添加返回按钮点击事件
            if (btnReturn != null)
                btnReturn.onClick.AddListener(OnClickReturnButton);
            InitFont();
            
            // A verticalNormalizedPosition of 0 is the bottom of a ScrollRect, so the view opens
            // at the last appended entries.
            ScrollToTheEnd();
        }

        public void SetChapterInfo(string id, string title)
        {
            if (textChapterId != null && !string.IsNullOrEmpty(id))
            {
                textChapterId.text = id;
            }

            if (textChapterTitle != null && !string.IsNullOrEmpty(title))
            {
                textChapterTitle.text = title;
            }
        }
        
        /// <summary>
        /// Uses the font from Resources when present; otherwise it loads the font from an asset
        /// bundle and applies it in the callback, so the swap can land after InitWindow returns.
        /// Every call also grows each Text's height by 10, so two calls add 20.
        /// </summary>
        private void InitFont()
        {
           Font dyFont = Resources.Load<Font>("Fonts/optimized");
            if (dyFont == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) =>
                {
                    dyFont = bundle.LoadAsset<Font>("optimized");
                    Text[] texts = transform.GetComponentsInChildren<Text>();
                    for (int i = 0; i < texts.Length; i++)
                    {
                        texts[i].font = dyFont;
                        texts[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10);
                    }
                }, null, false);
            }
            else
            {
                Text[] texts = transform.GetComponentsInChildren<Text>();
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i].font = dyFont;
                    texts[i].GetComponent<RectTransform>().sizeDelta += new Vector2(0, 10); 
                }
            }
        }

        /// <summary>
        /// Appends rows under goContent without clearing existing children, in cache order. The
        /// prefab must carry UIStoryReviewItem, since the result of GetComponent is used directly.
        /// </summary>
        private void InitItems()
        {
            var items = COMSingleton<StoryReviewManager>.Instance.ListCacheReviewItems;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var go = Instantiate(prefabStoryReviewItem, goContent.transform);
                go.GetComponent<UIStoryReviewItem>().UpdateItem(item.character, item.content);
            }
        }

        private void ScrollToTheEnd()
        {
            scrollRect.verticalNormalizedPosition = 0;
        }
        
        private void OnClickReturnButton()
        {
            UIController.Instance.CloseCurrentWindow();
        }
    }
}
