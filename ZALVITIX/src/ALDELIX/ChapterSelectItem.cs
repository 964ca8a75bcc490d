/*
 * Drives one row of a chapter list. UpdateItem fills the title and sets which buttons work, using
 * a Chapter and the player's saved chapter. A click then does one of two things: it asks the
 * parent UIChooseChapter to show the chapter and turns the title black, or, for a chapter past
 * CommonData.OpenChapterId, it shows a fixed popup. The premium button runs a native purchase that
 * marks the chapter paid and saves player info. UpdateItem must run before either click, because
 * both read _chapter. ReCoinJson is a plain serializable record of an id with coin and diamond
 * values.
 */
using Marvin;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{

    [System.Serializable]
    public class ReCoinJson
    {
        public int id;
        public int coinValue;
        public int diamondValue;

        public ReCoinJson()
        {
        }

        public ReCoinJson(int _id, int _coinValue, int _diamondValue)
        {
            this.id = _id;
            this.coinValue = _coinValue;
            this.diamondValue = _diamondValue;
        }
    }

    public class ChapterSelectItem : MonoBehaviour
    {

        [SerializeField]
        Text textChapterTitle;
        [SerializeField]
        Button btnItem;
        [SerializeField]
        Button btnPremium;

        /// <summary>
        /// Parent list found in Awake; UpdateItem reads its _chapterSelectItem.
        /// </summary>
        UIChooseChapter uiChooseChapter;

        Chapter _chapter;

        void Awake()
        {
            if (btnItem != null)
                btnItem.onClick.AddListener(OnClickItem);

            if (btnPremium != null)
                btnPremium.onClick.AddListener(OnClickPremium);

            uiChooseChapter = GetComponentInParent<UIChooseChapter>();

            // The font comes from Resources when present, otherwise from an asset bundle and is
            // set in the callback, so until then the texts keep their prefab font.
            Font pageObj = Resources.Load<Font>("Fonts/optimized");

            if (pageObj == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) =>
                {
                    pageObj = bundle.LoadAsset<Font>("optimized");
                    Text[] texts = transform.GetComponentsInChildren<Text>();
                    foreach (Text text1 in texts)
                    {
                        text1.font = pageObj;
                    }

                }, null, false);
            }
            else
            {
                Text[] texts = transform.GetComponentsInChildren<Text>();
                foreach (Text text1 in texts)
                {
                    text1.font = pageObj;
                }
            }

        }

        public void UpdateItem(Chapter chapter)
        {
            PlayerChapter playerChapter = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo().playerChapter;
            var tempChapterId= playerChapter.chapterId;
            _chapter = chapter;
            // This dark grey (#333333) placeholder stays for any chapter whose isShow is false.
            textChapterTitle.text = "<color=#333333>??????????</color>";
            if (chapter.isShow)
            {
                textChapterTitle.text = _chapter.id + ".<color=#333333>" + chapter.title + "</color>";
                // Black (#000000) marks the player's current chapter, but only while the parent
                // has no selected item yet.
                if (chapter.chapterId == tempChapterId&&uiChooseChapter._chapterSelectItem==null )
                {
                    textChapterTitle.text = _chapter.id + ".<color=#000000>" + chapter.title + "</color>";
                }
                btnItem.enabled = true;
            }
            else
            {
                btnItem.enabled = false;
            }
            // The premium button shows only for a shown chapter that is neither free nor paid.
            if (chapter.isFree || chapter.hasPayed || !chapter.isShow)
            {
                btnPremium.gameObject.SetActive(false);
            }
            else
            {
                btnPremium.gameObject.SetActive(true);
            }

            // Once the player has reached CommonData.OpenChapterId, every later chapter gets a
            // clickable button, even a hidden one, so OnClickItem can show its popup: open id 10,
            // player at 10, chapter 11 is enabled.
            if (tempChapterId== CommonData.OpenChapterId
                && chapter.chapterId > CommonData.OpenChapterId)
            {
                btnItem.enabled = true;
            }
        }

        public void UpdateItemTitle()
        {
            // Turns a black highlight back to dark grey; a title without the black tag is left
            // unchanged.
            textChapterTitle.text = textChapterTitle.text.Replace("<color=#000000>", "<color=#333333>");
        }

        public void OnClickItem()
        {
            PlayerChapter playerChapter = COMSingleton<PlayerInfoController>.Instance.GetPlayerInfo().playerChapter;
            var tempChapterId = playerChapter.chapterId;
            
            // Same test as the last block of UpdateItem: a chapter past the open one gives a popup
            // instead of a selection.
            if (tempChapterId == CommonData.OpenChapterId
                && _chapter.chapterId > CommonData.OpenChapterId)
            {
                UIGenericPopup uiGenericPopup = UIController.Instance.OpenPopup<UIGenericPopup>(PrefabPath.UI_Generic_Popup);

                // A null popup means the prefab was not at hand, so it is loaded from its asset
                // bundle and opened from there.
                if (uiGenericPopup == null)
                {
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Generic_PopupAB, (bundle) =>
                    {
                        GameObject gameObj = bundle.LoadAsset<GameObject>("UIGenericPopup");
                        UIGenericPopup uiGenericPopup1 = UIController.Instance.OpenPopup<UIGenericPopup>(gameObj);
                        uiGenericPopup1.SetTitleAndContent(string.Empty, "期待第二季内容");

                    }, null, true);
                }
                else
                {
                    uiGenericPopup.SetTitleAndContent(string.Empty, "期待第二季内容");
                }

            }
            else
            {
                // The lookup in Awake can come back null, so the parent is searched for again
                // before use.
                if (uiChooseChapter == null)
                    uiChooseChapter = GetComponentInParent<UIChooseChapter>();

                uiChooseChapter.UpdateRight(_chapter, this);
                textChapterTitle.text = _chapter.id + ".<color=#000000>" + _chapter.title + "</color>";
            }

        }

        void OnClickPremium()
        {
            string xingCoinStr = string.Empty;
            // Price text holds the key price alone, the diamond price alone, or both. With both
            // prices zero, the combined form shows two zeros.
            if (_chapter.keyPrice != 0 && _chapter.diaPrice == 0)
            {
                xingCoinStr = _chapter.keyPrice + "星尘";
            }
            else if (_chapter.keyPrice == 0 && _chapter.diaPrice != 0)
            {
                xingCoinStr = _chapter.diaPrice + "星钻";
            }
            else
            {
                xingCoinStr = _chapter.keyPrice + "星尘或" + _chapter.diaPrice + "星钻";
            }

            string titleStr = "是否花费" + xingCoinStr + "购买此章节";

            GameManager.getInstance().BuyDataForNative(titleStr, _chapter.keyPrice, _chapter.diaPrice
                , (dataStr) =>
                {
                    // Runs on purchase success. The flags are set before RecordPlayerInfo so the
                    // saved info includes them, and with hasPayed now true the button is hidden.
                    _chapter.hasPayed = true;
                    _chapter.isUnlocked = true;
                    COMSingleton<PlayerInfoController>.Instance.RecordPlayerInfo();
                    Debug.Log("ChapterSelecItem btnPremium:" + btnPremium);
                    if (_chapter.isFree || _chapter.hasPayed)
                    {
                        btnPremium.gameObject.SetActive(false);
                    }
                    else
                    {
                        btnPremium.gameObject.SetActive(true);
                    }
                },
                (System.Action<string>)null
                );
        }

    }
}
