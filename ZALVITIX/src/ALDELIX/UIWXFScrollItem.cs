/*
 * Fills one post item in a scrolling feed from WXFManager data each time its Index is set.
 * CreateItem shows the author icon, name, text and optional image, sets the like button from the
 * post's like flag, enables the reply button only when the player has reply choices for this post,
 * and rebuilds the visible reply lines by reusing or cloning a template child. OnReplay opens a
 * shared reply panel listing the choices; picking one records it through WXFManager and rebuilds
 * the item. Layout is refreshed by disabling the fitters and re-enabling them in a staggered
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIWXFScrollItem : ScrollRectItem {
        /// <summary>
        /// Setting Index rebuilds the item immediately, so Init must have run first to fill the
        /// lists and child references.
        /// </summary>
        public override int Index { 
            get {
                return base._index;
            }
            set {
                base._index = value;
                CreateItem();
            }
        }

        List<WXF> wxfList;
        List<WXFTMLine> wxftmList;
        Image wxIcon;
        Text wxName;
        Text wxDesc;
        Transform wxSprite;
        Transform replyScroll;
        Button replyBtn;
        Button likeBtn;
        Transform replybg;
        string replyText = "";
        public Material grey;
        ContentSizeFitter contentSizeFitter;
        /// <summary>
        /// Looks up children by fixed paths under this item; renaming those children in the prefab
        /// leaves the matching fields null.
        /// </summary>
        public override void Init() {
            transform.gameObject.SetActive(true);
            wxfList = WXFManager.getInstance().GetWXF();
            wxftmList = WXFManager.getInstance().GetWXFTMList();
            wxIcon = this.GetComponentByPath<Image>("top/icon");
            wxName = this.GetComponentByPath<Text>("top/name");
            wxDesc = this.GetComponentByPath<Text>("desc");
            wxSprite = this.GetComponentByPath<Transform>("image");
            replyScroll = transform.Find("replyScroll");
            replyBtn = this.GetComponentByPath<Button>("top/replyBtn");
            if (replyBtn != null) {
                replyBtn.onClick.AddListener(OnReplay);
            }
            likeBtn = this.GetComponentByPath<Button>("top/likeBtn");
            if (likeBtn != null) {
                likeBtn.onClick.AddListener(OnLike);
            }
            contentSizeFitter = transform.GetComponent<ContentSizeFitter>();
            InitReply();
        }

        public void InitReply() {
            // The reply panel is found four parents up, so it is shared by every item under the
            // same ancestor rather than owned by this item.
            replybg = transform.parent.parent.parent.parent.Find("replybg");
        }

        public override void CreateItem() {
            // An Index past the end of the post list leaves the item unchanged.
            if (Index >= wxfList.Count)
                return;
            gameObject.SetActive(true);
            WXF wxf = wxfList[Index];
            // A player post that is not yet open destroys this item's GameObject instead of hiding
            // it.
            if (wxf.isPlayer && !wxf.isOpen) {
                Destroy(gameObject);
                return;
            }
            //头像
            int icon_id = CommonData.GetIconId(wxf.name);
            if (icon_id != -1) {
                string iconAsset = "Icon/icon" + icon_id;
                Sprite icon_sprite = Resources.Load<Sprite>(iconAsset);
                if (icon_sprite == null) {
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, iconAsset, (bundle) => {
                        icon_sprite = bundle.LoadAsset<Sprite>("icon" + icon_id);
                        wxIcon.sprite = icon_sprite;
                    });
                }
                else {
                    wxIcon.sprite = icon_sprite;
                }
            }

            wxName.text = wxf.name;
            wxDesc.text = wxf.desc;
            // Marks the post as shown the first time it is displayed.
            if (!wxf.isShow)
                wxf.isShow = true;
            // The true argument also finds the Image when the image child is inactive, which it is
            // after a post without a picture.
            Image wxImage = wxSprite.GetComponentInChildren<Image>(true);
            if (wxf.spriteId != null && wxf.spriteId.Length > 0) {
                wxSprite.gameObject.SetActive(true);
                wxImage.enabled = true;
                Sprite sprite = Resources.Load<Sprite>("Wechat/Friend/Image/" + wxf.spriteId);
                if (sprite == null) {
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Wechat/Friend/Image/" + wxf.spriteId.ToLower(), (bundle) => {
                        sprite = bundle.LoadAsset<Sprite>(wxf.spriteId);
                        wxImage.sprite = sprite;
                    });
                }
                else {
                    wxImage.sprite = sprite;
                }
            }
            else {
                wxSprite.gameObject.SetActive(false);
                wxImage.enabled = false;
            }

            //点赞
            if (wxf.like == 1) {
                likeBtn.transform.GetComponent<Image>().enabled = false;
                likeBtn.transform.Find("disable").GetComponent<Image>().enabled = true;
                likeBtn.enabled = false;
            }
            else {
                likeBtn.transform.GetComponent<Image>().enabled = true;
                likeBtn.transform.Find("disable").GetComponent<Image>().enabled = false;
                likeBtn.enabled = true;
            }

            //回复
            List<WXTF> wxtfList = WXFManager.getInstance().GetPlayerWXTFbyDesc(wxf.desc);
            // Without choices the button is disabled and drawn with the grey material; clearing
            // the material restores the default look.
            if (wxtfList == null || wxtfList.Count <= 0) {
                replyBtn.enabled = false;
                replyBtn.transform.GetComponent<Image>().material = grey;
            }
            else {
                replyBtn.enabled = true;
                replyBtn.transform.GetComponent<Image>().material = null;
            }

            List<WXTF> tfList = wxf.wxtf;
            if (tfList != null && tfList.Count > 0) {
                Transform replayScrollTransform = replyScroll.transform;
                int count = replayScrollTransform.childCount;

                // Loops over the larger of the existing child count and the reply count, so every
                // existing child is visited.
                count = count <= tfList.Count ? tfList.Count : count;
                GameObject replyObj = replyScroll.Find("item").gameObject;
                int tfIndex = 0;
                for (int i = 0; i < count; i++) {
                    // Replies that are not open are skipped without using up a child, so shown
                    // lines stay packed at the top.
                    if (i >= tfList.Count || !tfList[i].isOpen) {
                        continue;
                    }
                    Transform replyTransform = replyObj.transform;
                    // tfIndex counts shown lines; once it reaches the child count, the template is
                    // cloned under the same parent, which also raises childCount. Example: 3
                    // replies with the second closed and one child: i=0 uses child 0, i=1 is
                    // skipped, i=2 clones a second child, and tfIndex ends at 2.
                    if (tfIndex >= replayScrollTransform.childCount) {
                        replyTransform = Instantiate(replyObj).transform;
                        replyTransform.SetParent(replyObj.transform.parent);

                    }
                    else {
                        replyTransform = replayScrollTransform.GetChild(tfIndex);
                    }
                    if (tfIndex >= tfList.Count) {
                        replyTransform.gameObject.SetActive(false);
                    }
                    else {
                        if (!replyTransform.gameObject.activeSelf)
                            replyTransform.gameObject.SetActive(true);
                        Text text = replyTransform.GetComponent<Text>();
                        text.text = tfList[i].name + tfList[i].desc;
                    }
                    replyTransform.localScale = Vector3.one;
                    tfIndex++;
                }
                // Hides any children left over from an earlier rebuild with more visible replies.
                for (int i = tfIndex; i < replayScrollTransform.childCount; i++) {
                    replayScrollTransform.GetChild(i).gameObject.SetActive(false);
                }
                if (tfIndex == 0) {
                    replyScroll.gameObject.SetActive(false);
                }
                else {
                    replyScroll.gameObject.SetActive(true);
                }
            }
            else {
                replyScroll.gameObject.SetActive(false);
            }
            // Both fitters are turned off here and turned back on by DelayFitterShow.
            replyScroll.GetComponent<ContentSizeFitter>().enabled = false;
            transform.GetComponent<ContentSizeFitter>().enabled = false;
            StartCoroutine(DelayFitterShow());
        }

        /// <summary>
        /// Re-enables the reply list's fitter 0.05 s before the item's own, so the item measures
        /// the reply list after it has resized.
        /// </summary>
        IEnumerator DelayFitterShow() {
            yield return new WaitForSeconds(0.05f);
            replyScroll.GetComponent<ContentSizeFitter>().enabled = true;
            yield return new WaitForSeconds(0.05f);
            transform.GetComponent<ContentSizeFitter>().enabled = true;
        }

        void OnReplay() {
            WXF wxf = wxfList[Index];
            List<WXTF> wxtfList = WXFManager.getInstance().GetPlayerWXTFbyDesc(wxf.desc);
            if (wxtfList == null || wxtfList.Count <= 0)
                return;
            replybg.gameObject.SetActive(true);
            Transform tableList = replybg.Find("tableList");
            GameObject wxTextObj = tableList.Find("item").gameObject;
            int count = tableList.childCount;
            // As in CreateItem, the loop covers max(child count, choice count) so surplus rows get
            // hidden.
            count = count <= wxtfList.Count ? wxtfList.Count : count;
            for (int i = 0; i < count; i++) {
                Transform textTransform = wxTextObj.transform;
                if (i >= tableList.childCount) {
                    textTransform = Instantiate(wxTextObj).transform;
                    textTransform.SetParent(wxTextObj.transform.parent);
                    textTransform.localScale = Vector3.one;

                }
                else {
                    textTransform = tableList.GetChild(i);
                }
                if (i >= wxtfList.Count) {
                    textTransform.gameObject.SetActive(false);
                }
                else {
                    Text text = textTransform.GetComponentByPath<Text>("value");
                    string value = wxtfList[i].desc;
                    // Long choices are cut for the list: a 20-character reply shows its first 15
                    // characters plus "...", while the full text is still what gets recorded.
                    if (value.Length > 15) {
                        value = value.Substring(0, 15) + "...";
                    }
                    text.text = value;
                    Button button = textTransform.GetComponent<Button>();
                    button.onClick.RemoveAllListeners();
                    // Copies i so each button's handler keeps its own index; the shared loop
                    // variable would otherwise hold its final value when clicked.
                    int replyIndex = i;
                    button.onClick.AddListener(() => {
                        replyText = wxtfList[replyIndex].desc;
                        if (!replyScroll.gameObject.activeSelf)
                            replyScroll.gameObject.SetActive(true);
                        replybg.gameObject.SetActive(false);

                        WXFManager.getInstance().SetPlayerWXTF(wxf, wxtfList[replyIndex]);
                        // CreateItem runs between the two manager calls, so the rebuild sees
                        // whatever SetPlayerWXTF changed before UpdatePlayerWXTF runs.
                        CreateItem();
                        WXFManager.getInstance().UpdatePlayerWXTF(wxf, wxtfList[replyIndex]);
                    });
                }
            }
            // The font is applied to every Text under the reply panel, including rows created in
            // this call.
            Font font = Resources.Load<Font>("Fonts/optimized");
            if (font == null) {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) => {
                    font = bundle.LoadAsset<Font>("optimized");
                    Text[] texts = replybg.GetComponentsInChildren<Text>();
                    for (int i = 0; i < texts.Length; i++) {
                        texts[i].font = font;
                    }
                }, null, false);
            }
            else {
                Text[] texts = replybg.GetComponentsInChildren<Text>();
                for (int i = 0; i < texts.Length; i++) {
                    texts[i].font = font;
                }
            }

        }

        void OnLike() {
            WXF wxf = wxfList[Index];
            // Liking works only from 0 to 1; once set, the button is disabled and the state is
            // saved through RecordData.
            if (wxf.like == 0) {
                wxf.like = 1;
                likeBtn.transform.GetComponent<Image>().enabled = false;
                likeBtn.transform.Find("disable").GetComponent<Image>().enabled = true;
                likeBtn.enabled = false;
                WXFManager.getInstance().RecordData();
            }

        }
    }
}
