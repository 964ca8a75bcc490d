/*
 * A phone home screen with four app buttons: mail, chat, calls and a chat server. On init, each
 * button is greyed and disabled from its manager's data: mail when MailJson is null or both lists
 * are empty, chat when the contact count is zero or less, calls when the records are null or
 * empty, and the server when WXFManager reports it is not open. Call records and the server also
 * drive a red marker from their ShowRed results. Each app handler first opens its window from a
 * prefab path and, when that returns null, loads the prefab from an asset bundle and opens the
 * window from it.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

namespace ALDELIX
{
    /// <summary>
    /// 手机界面相关
    /// </summary>
    public class UIPhoneWindow : UIWindow
    {
        protected override void InitWindow(object arg = null)
        {
            Button closeBtn = this.GetComponentByPath<Button>("bg/home");
            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(OnCloseBtn);
            }

            //邮箱
            Button mailBtn = this.GetComponentByPath<Button>("bg/mailBtn");
            if (mailBtn != null)
            {
                mailBtn.onClick.AddListener(OnMailBack);
            }
            Image mailGrey = this.GetComponentByPath<Image>("bg/mailBtn/grey");
            MailJson data = MailManager.getInstance().GetMailJson();
            if (data == null || ((data.receiveMail == null || data.receiveMail.Count == 0) && (data.sendMail == null || data.sendMail.Count == 0)))
            {
                // Disabling the Button component stops clicks from reaching OnMailBack, and the
                // grey image marks the button as unavailable.
                mailGrey.enabled = true;
                mailBtn.enabled = false;
            }
            else
            {
                mailGrey.enabled = false;
                mailBtn.enabled = true;
            }

            //微信
            Button wxBtn = this.GetComponentByPath<Button>("bg/wxBtn");
            if (wxBtn != null)
            {
                wxBtn.onClick.AddListener(OnWXBack);
            }
            Image wxGrey = this.GetComponentByPath<Image>("bg/wxBtn/grey");

            // Only the empty case is set here; when there are contacts, the button and grey image
            // keep the states the prefab gave them. The same holds for the call button below.
            if (COMSingleton<WechatManager>.Instance.GetContactMsgMapCount() <= 0)
            {
                wxGrey.enabled = true;
                wxBtn.enabled = false;
            }
            //打电话
            Button phoneBtn = this.GetComponentByPath<Button>("bg/phoneBtn");
            if (phoneBtn != null)
            {
                phoneBtn.onClick.AddListener(OnPhoenBack);
            }

            Image phoneGrey = this.GetComponentByPath<Image>("bg/phoneBtn/grey");
            PhoneCallRecords records = COMSingleton<PhoneCallDataManager>.Instance.Records;
            if (records == null || records.DataDict.Count <= 0)
            {
                phoneGrey.enabled = true;
                phoneBtn.enabled = false;
            }

            // transform.Find's result is used directly, so the prefab must contain
            // bg/phoneBtn/red.
            GameObject phoneRed = this.transform.Find("bg/phoneBtn/red").gameObject;
            if (COMSingleton<PhoneCallDataManager>.Instance.ShowRed())
            {
                phoneRed.SetActive(true);
            }
            else
            {
                phoneRed.SetActive(false);
            }

            //微信服务器
            Button wxfBtn = this.GetComponentByPath<Button>("bg/wxfBtn");
            if (wxfBtn != null)
            {
                wxfBtn.onClick.AddListener(OnWXFBack);
            }

            Image wxfGrey = this.GetComponentByPath<Image>("bg/wxfBtn/grey");
            if (!WXFManager.getInstance().GetOpen())
            {
                wxfGrey.enabled = true;
                wxfBtn.enabled = false;
            }
            else
            {
                wxfGrey.enabled = false;
                wxfBtn.enabled = true;
            }

            GameObject wxfRed = this.transform.Find("bg/wxfBtn/red").gameObject;
            if (WXFManager.getInstance().ShowRed())
            {
                wxfRed.SetActive(true);
            }
            else
            {
                wxfRed.SetActive(false);
            }
        }

        //打开邮箱界面
        private void OnMailBack()
        {
			// A null result sends the flow to the bundle fallback, which opens the same window
			// type with the same arguments from the loaded prefab.
			UIMailWindow mail = UIController.Instance.OpenWindow<UIMailWindow>(PrefabPath.UI_Mail_Window,null,false,true,false);
			if (mail == null)
			{
				Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,PrefabPath.UI_Mail_WindowAB,(bundle) =>
				{
					GameObject prefab = bundle.LoadAsset<GameObject>("UIMailWindow");
					UIController.Instance.OpenWindow<UIMailWindow>(prefab,null,false,true,false);
				},null,true);
			}
        }
        //打开微信界面
        private void OnWXBack()
        {
            UIWechatWindow wechat = UIController.Instance.OpenWindow<UIWechatWindow>(PrefabPath.UI_Wechat_Window, null, false, true, false);
            if (wechat == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_Wechat_WindowAB, (bundle) =>
                {
                    GameObject prefab = bundle.LoadAsset<GameObject>("UIWechatWindow");
                    UIController.Instance.OpenWindow<UIWechatWindow>(prefab, null, false, true, false);
                }, null, true);
            }
        }
        //打开电话界面
        private void OnPhoenBack()
        {
            UIPhoneCallRecordWindow callRecords = UIController.Instance.OpenWindow<UIPhoneCallRecordWindow>(PrefabPath.UI_PhoneCallRecordsWindow,null,false,true,false);
            if (callRecords == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,PrefabPath.UI_PhoneCallRecordsWindowAB,(bundle) =>
                {
                    // The bundle asset is looked up by the name UIPhoneRecordsWindow, which
                    // differs from the window class name.
                    GameObject prefab = bundle.LoadAsset<GameObject>("UIPhoneRecordsWindow");
					UIController.Instance.OpenWindow<UIPhoneCallRecordWindow>(prefab,null,false,true,false);
				},null,true);
			}
        }
        //打开微信服务器界面
        private void OnWXFBack()
        {
            UIWXFriendWindow wxf = UIController.Instance.OpenWindow<UIWXFriendWindow>(PrefabPath.UI_WXFriend_Window,null,false,true,false);
            if (wxf == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this,PrefabPath.UI_WXFriend_WindowAB,(bundle) =>
                {
                    GameObject prefab = bundle.LoadAsset<GameObject>("UIWXFriendWindow");
                    UIController.Instance.OpenWindow<UIWXFriendWindow>(prefab,null,false,true,false);
                },null,true);
            }
        }

        private void OnCloseBtn()
        {
            UIController.Instance.CloseCurrentWindow();
        }
    }
}
