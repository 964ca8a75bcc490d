/*
 * Drives one chat message cell: Init stores the window and message, then by message type shows
 * text, loads a voice clip or loads an image sprite. Each asset is tried from Resources first,
 * with an asset bundle callback as the fallback. OnClick plays the loaded clip if there is one,
 * otherwise opens a preview of the cell's sprite. ScrollCellReturn clears both, so OnClick does
 * nothing until Init loads new content.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{

    public class MessageCellCallback : MonoBehaviour
    {
        public Text textMsgContent;
        public Image picture;
        /// <summary>
        /// Stays null for text and image messages, which is what sends OnClick to the image branch.
        /// </summary>
        private AudioClip audioClip = null;
        UIWechatWindow wechat;
        WechatMsg weChatmsg;

        public void Init(UIWechatWindow we, WechatMsg msg)
        {
            wechat = we;
            weChatmsg = msg;
            transform.localScale = Vector3.one;
            if (msg.type == WechatMsg.Type.TEXT)
            {
                if (msg.textContent != null && textMsgContent != null)
                {
                    textMsgContent.text = msg.textContent;
                    StartCoroutine(SetTextSizeFitter());
                }
            }
            else if (msg.type == WechatMsg.Type.VOICE)
            {
                if (msg.resource != null)
                {
                    // The Resources lookup keeps the resource name's original case; only the
                    // bundle fallback lowercases it.
                    AudioClip clip = Resources.Load<AudioClip>("Wechat/Voice/VO4/" + msg.resource);
                    if (clip == null)
                    {
                        string voi = msg.resource.ToLower();
                        // The bundle loads asynchronously, so audioClip stays null and no clip
                        // plays on click until this callback runs.
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, voi, (bundle) => {
                            clip = bundle.LoadAsset<AudioClip>(msg.resource);
                            audioClip = clip;
                        });
                    }
                    else {
                        audioClip = clip;
                    }
                    
                }

            }
            else if (msg.type == WechatMsg.Type.IMAGE)
            {
                if (picture != null && msg.resource != null)
                {
                    string resourcePath = "Wechat/Image/" + msg.resource;
                    Sprite sprite = Resources.Load<Sprite>(resourcePath);
                    if (sprite == null)
                    {
                        // The bundle is named by the lowercased path, but the asset inside it is
                        // still loaded by the original-case name.
                        resourcePath = "Wechat/Image/" + msg.resource.ToLower();
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, resourcePath, (bundle) => {
                            sprite = bundle.LoadAsset<Sprite>(msg.resource);
                            picture.sprite = sprite;
                        });
                    }
                    else {
                        picture.sprite = sprite;
                    }
                    
                }
            }
        }
        IEnumerator SetTextSizeFitter()
        {
            ContentSizeFitter sizeFitter = textMsgContent.transform.GetComponent<ContentSizeFitter>();
            float width = 300f;
            RectTransform rectTransform = textMsgContent.transform.GetComponent<RectTransform>();
            // Axis 0 is horizontal. A message whose preferred width is 420 exceeds 300, so
            // horizontal fitting is switched off and the text wraps at its current width instead
            // of stretching the bubble.
            if (LayoutUtility.GetPreferredSize(rectTransform, 0) > width)
            {
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                // A zero-second wait still resumes no earlier than the next frame, after the
                // layout change has applied.
                yield return new WaitForSeconds(0f);
                transform.localScale = Vector3.one;
            }
        }

        void ScrollCellReturn()
        {
            audioClip = null;
            if (picture != null)
            {
                picture.sprite = null;
            }
        }

        public void OnClick()
        {
            if (audioClip != null)
            {
                AudioSourceController.Instance.ReplaceAudio(audioClip, false, false);
            }
            else if (picture != null && picture.sprite != null)
            {
                UIImgPreview preview = UIController.Instance.OpenWindow<UIImgPreview>(PrefabPath.UI_ImagePreview, picture.sprite, overlay: false, hideBack: true);
                // When OpenWindow returns null, the preview is opened from the bundle prefab
                // instead.
                if (preview == null)
                {
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_ImagePreviewAB, (bundle) =>
                    {
                        GameObject go = bundle.LoadAsset<GameObject>("UIImgPreview");
                        // picture.sprite is read when the bundle callback runs, not at click time.
                        UIController.Instance.OpenWindow<UIImgPreview>(go, picture.sprite, overlay: false, hideBack: true);
                    });
                }
            }
        }
    }
}
