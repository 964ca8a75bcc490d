/*
 * Runs a friend-feed panel and a post editor on top of WXFManager. InitWindow reads the feed and
 * message data, wires buttons, applies the optimized font, then lays out feed rows through
 * AddItem. Opening the editor lists the player's postable entries and preselects the first. OnWXFM
 * records each choice in playerChooseWXF and the wxfm fields. The send button hands that choice to
 * WXFManager, rereads the feed and lays it out again, and closing the window asks WXFManager to
 * RecordData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIWXFriendWindow : UIWindow
    {
        /// <summary>
        /// Feed entries from WXFManager; reread after each send so AddItem sees the new post.
        /// </summary>
        private List<WXF> wxfList;
        private string m_Text = string.Empty;
        /// <summary>
        /// Set only by OnWXFM and passed to both send calls.
        /// </summary>
        private WXF playerChooseWXF;

        /// <summary>
        /// Filled by AddItem, which appends one entry per laid-out row on each call without
        /// clearing.
        /// </summary>
        public List<ScrollRectItem> _itemList;
        WXFM wxfm;
        private Transform wxedit;
        private Transform replybg;
        /// <summary>
        /// Highlight of the current editor choice, kept so OnWXFM can hide it before showing a new
        /// one.
        /// </summary>
        private Transform wxEditeLastSelected;

        private string wxfmSprite;
        /// <summary>
        /// Acts as the send gate: while null or empty (nothing chosen yet, or a chosen entry with
        /// an empty desc) the send button does nothing.
        /// </summary>
        private string wxfmStr;
        private string wxfmId;


        protected override void InitWindow(object arg = null)
        {
            InitData();
            CreateItem();
        }

        /// <summary>
        /// Must run before CreateItem, which reads wxfList. Fonts reach only Texts that exist now;
        /// rows cloned later copy whatever font the template has by then.
        /// </summary>
        private void InitData()
        {
            wxfList = WXFManager.getInstance().GetWXF();
            wxfm = WXFManager.getInstance().GetWXFM();
            int length = 0;
            if (wxfList != null)
            {
                length = wxfList.Count;
            }

            InitBtn();
            Font dyFont = Resources.Load<Font>("Fonts/optimized");
            if (dyFont == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) =>
                {
                    dyFont = bundle.LoadAsset<Font>("optimized");
                    var texts = transform.GetComponentsInChildren<Text>();
                    foreach (var text in texts)
                    {
                        text.font = dyFont;
                    }
                }, null, false);
            }
            else
            {
                var texts = transform.GetComponentsInChildren<Text>();
                foreach (var text in texts)
                {
                    text.font = dyFont;
                }
            }
        }

        private void InitBtn()
        {
            wxedit = transform.Find("bg/wxedit");
            replybg = transform.Find("bg/replybg");
            Button btnwxEdit = wxedit.GetComponent<Button>();
            if (btnwxEdit != null)
            {
                // Hides the editor but keeps the last choice in playerChooseWXF and wxfmStr.
                btnwxEdit.onClick.AddListener(() => { wxedit.gameObject.SetActive(false); });
            }

            //发送按钮
            Button btnSendWXF = wxedit.GetComponentByPath<Button>("upbg/sendBtn");
            if (btnSendWXF != null)
            {
                btnSendWXF.onClick.AddListener(() =>
                {
                    if (string.IsNullOrEmpty(wxfmStr))
                    {
                        return;
                    }

                    // Order: hide the editor, SendPlayerWXF, refresh the edit button, reread the
                    // feed and lay it out, then SendPlayerWXFTo. UpdateEditRed follows the send so
                    // the button reflects the player list after it.
                    wxedit.gameObject.SetActive(false);
                    WXFManager.getInstance().SendPlayerWXF(playerChooseWXF);
                          UpdateEditRed();
                    wxfList = WXFManager.getInstance().GetWXF();
                    // Passing the full count lays out every row again, not only the new one.
                    AddItem(wxfList.Count);

                    WXFManager.getInstance().SendPlayerWXFTo(playerChooseWXF);
                });
                

            }

            //回复二级界面关闭按钮
            Button btnreplybg = replybg.GetComponent<Button>();
            if (btnreplybg != null)
            {
                btnreplybg.onClick.AddListener(() => { replybg.gameObject.SetActive(false); });
            }

            //主页面关闭按钮
            var home = this.GetComponentByPath<Button>("bg/home");
            if (home != null)
            {
                home.onClick.AddListener(() => {
                OnCloseBtn();            
                }
                );
            }

            var editBtn = this.GetComponentByPath<Button>("bg/littlebg/wechatbg/edit");
            if (editBtn != null)
            {
                editBtn.onClick.AddListener(OnWXEdit);
            }

            List<WXF> pwxfList = WXFManager.getInstance().GetPlayerWXF();
            // editBtn and its red child must exist, as both are used without a null check; an
            // empty player list disables the button and hides the marker, any entry enables and
            // shows it.
            if (pwxfList == null || pwxfList.Count <= 0)
            {
                editBtn.enabled = false;
                var red = editBtn.transform.Find("red");
                red.gameObject.SetActive(false);
            }
            else
            {
                editBtn.enabled = true;
                var red = editBtn.transform.Find("red");
                red.gameObject.SetActive(true);
            }
        }

        //判断写帖的按钮是否可用和隐藏
        void UpdateEditRed()
        {
            List<WXF> pwxfList = WXFManager.getInstance().GetPlayerWXF();
            var editBtn = this.GetComponentByPath<Button>("bg/littlebg/wechatbg/edit");
            if (pwxfList == null || pwxfList.Count <= 0)
            {
                editBtn.enabled = false;
                var red = editBtn.transform.Find("red");
                red.gameObject.SetActive(false);
            }
        }

        private void CreateItem()
        {
            // The item row is the template that AddItem reuses as child 0, so with no entries it
            // is hidden rather than removed.
            var tran = transform.Find("bg/normalbg/Viewport/Content/item").gameObject;
            if (wxfList == null || wxfList.Count <= 0)
            {
                tran.SetActive(false);
            }
            else
            {
                AddItem(wxfList.Count);
            }
        }

        /// <summary>
        /// Lays out the first min feed entries. The first visible entry reuses child 0 as the
        /// template, later entries reuse the rows already there, and new copies of it follow.
        /// </summary>
        public void AddItem(int min)
        {
            Transform content = transform.Find("bg/normalbg/Viewport/Content");
            GameObject item = content.GetChild(0).gameObject;
            int length = 0;
            int flag = 0;
            for (int i = 0; i < min; i++)
            {
                WXF wxff = this.wxfList[i];
                // The player's unopened entries get no row, but length still counts them, so a
                // row's Index equals its wxfList position. Example: [A, P closed, B] gives A Index
                // 0 and B Index 2.
                if (wxff.isPlayer && !wxff.isOpen)
                {
                    length++;
                    continue;
                }

                // flag makes the first visible entry use the template row itself.
                if (flag == 0)
                {
                    _itemList.Add(item.GetComponent<ScrollRectItem>());
                    CreateItem(length, item.GetComponent<ScrollRectItem>());
                    length++;
                    flag = 1;
                }
                else
                {
                    GameObject o = null;
                    // Existing children are reused; past the end the template is cloned, parented
                    // keeping world position, and its scale reset to one.
                    if (length < content.childCount)
                    {
                        o = content.GetChild(i).gameObject;
                    }
                    else
                    {
                        o = Instantiate(item);
                        o.transform.SetParent(content, true);
                        o.GetComponent<RectTransform>().localScale = Vector3.one;
                    }
                    _itemList.Add(o.GetComponent<ScrollRectItem>());

                    CreateItem(length, o.GetComponent<ScrollRectItem>());
                    length++;
                }
            }

            // Hides surplus rows from an earlier, longer layout; with length 3 and 5 children,
            // children 3 and 4 are hidden.
            for (int i = length; i < content.childCount; i++)
            {
                content.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Calls Init before setting Index; a null component is skipped.
        /// </summary>
        private void CreateItem(int index, ScrollRectItem go)
        {
            if (go != null)
            {
                go.Init();
                go.Index = index;
            }
        }

        private void OnWXEdit()
        {
            wxedit.gameObject.SetActive(true);
            List<WXF> list = WXFManager.getInstance().GetPlayerWXF();
            var content = wxedit.Find("upbg/wxcatScroll/Viewport/Content");
            //列表初始化
            var tempItem = content.Find("item").gameObject;
            var count = content.childCount;
            // count is the larger of existing rows and entries. Example: 2 rows and 4 entries
            // gives count 4, cloning rows 2 and 3; 5 rows and 2 entries hides rows 2 to 4.
            count = count <= list.Count ? list.Count : count;
            for (int i = 0; i < count; i++)
            {
                Transform now = tempItem.transform;
                if (i >= content.childCount)
                {
                    now = Instantiate(tempItem).transform;
                    now.SetParent(tempItem.transform.parent);
                    now.localScale = Vector3.one;
                }
                else
                {
                    now = content.GetChild(i);
                }

                if (i >= list.Count)
                {
                    now.gameObject.SetActive(false);
                }
                else
                {
                    Text text = now.GetComponentByPath<Text>("value");

                    text.text = list[i].desc;
                    // Descriptions over 15 characters are cut to 15 plus "..."; a 20-character
                    // desc shows its first 15.
                    if(text.text.Length>15)
                        text.text = text.text.Substring(0, 15) + "...";

                    Button click = now.GetComponent<Button>();
                    Transform selected = now.transform.Find("selected");
                    selected.gameObject.SetActive(false);
                    int nowIndex = i;
                    WXF midWXF = list[i];
                    // The first entry is preselected so send has a choice. Each opening adds
                    // another listener to every reused row's button.
                    if (nowIndex == 0)
                    {
                        OnWXFM(selected, midWXF);
                    }
                    click.onClick.AddListener(() => { OnWXFM(selected, midWXF); });
                }
            }
            
            //字库替换
              Font dyFont = Resources.Load<Font>("Fonts/optimized");
            if (dyFont == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) =>
                {
                    dyFont = bundle.LoadAsset<Font>("optimized");
                    var texts = wxedit.GetComponentsInChildren<Text>();
                    foreach (var text in texts)
                    {
                        text.font = dyFont;
                    }
                }, null, false);
            }
            else
            {
                var texts = wxedit.GetComponentsInChildren<Text>();
                foreach (var text in texts)
                {
                    text.font = dyFont;
                }
            }
        }

        private void OnWXFM(Transform selected, WXF pWXF)
        {
            // Keeps one highlight at a time: hides the previous one, shows this row's, then
            // records the entry's fields for sending.
            if (wxEditeLastSelected != null)
            {
                wxEditeLastSelected.gameObject.SetActive(false);
            }

            selected.gameObject.SetActive(true);
            wxEditeLastSelected = selected;
            wxfmStr = pWXF.desc;
            wxfmId = pWXF.id;
            wxfmSprite = pWXF.spriteId;
            playerChooseWXF = pWXF;
        }

        private void OnReply()
        {
            replybg.gameObject.SetActive(false);
        }

        private void OnCloseBtn()
        {
            UIController.Instance.CloseCurrentWindow();
            COMSingleton<WXFManager>.Instance.RecordData(null);
        }
    }
}
