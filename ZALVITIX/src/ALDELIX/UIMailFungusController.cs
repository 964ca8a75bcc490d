/*
 * Shows an in-game mail on the UI canvas in two stages. A send or receive callback stores the mail
 * with MailManager, then CreateMailBefore builds or reactivates a teaser panel and fades its
 * "mail" child in. Clicking that panel calls CreateFungusMail, which builds or reactivates the
 * full mail panel, fills its receiver, body and sender texts and destroys the teaser. Each panel
 * prefab is looked up under Resources first and loaded from an AssetBundle callback otherwise.
 * Clicking the full panel runs OnClose, which hides it and raises a new Mail through the Fungus
 * event dispatcher.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Fungus;
namespace ALDELIX
{
    public class UIMailFungusController : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily by Instance; the controller lives on the canvas object rather than on a
        /// GameObject of its own.
        /// </summary>
        private static UIMailFungusController _Instance = null;
        public static UIMailFungusController Instance
        {
            get
            {
                // GameObject.Find matches an active object by name, so when none is found the
                // canvas is created from its prefab and renamed to Tags.UICanvas, which lets later
                // lookups find it.
                if (_Instance == null)
                {
                    GameObject uicanvas = GameObject.Find(Tags.UICanvas);
                    if (uicanvas == null)
                    {
                        GameObject go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>(PrefabPath.UI_CANVAS));
                        go.name = Tags.UICanvas;
                        uicanvas = go;
                    }
                    _Instance = uicanvas.GetOrAddComponent<UIMailFungusController>();
                }
                return _Instance;
            }
        }
        /// <summary>
        /// Kept after OnClose because the panel is only deactivated, so later mails reuse it and
        /// skip the load.
        /// </summary>
        private Transform fungusMail;
        /// <summary>
        /// These three labels and mailBtn are looked up when the full panel is first built and then
        /// stay cached.
        /// </summary>
        private Text receiveName;
        private Text desc;
        private Text sendName;
        private Button mailBtn;
        public void MailSendCallBack(Mail mail)
        {
            // Both callbacks record the mail before any UI is shown, so the record does not depend
            // on the panel loading.
            MailManager.getInstance().AddSendMail(mail);
            CreateMailBefore(mail);
        }
        public void MailReceiveCallBack(Mail mail)
        {
            MailManager.getInstance().AddReceiveMail(mail);
            CreateMailBefore(mail);
        }
        /// <summary>
        /// Destroyed by FungusMailShow and OnClose; Unity then reports it as null, so the next mail
        /// rebuilds the teaser.
        /// </summary>
        private Transform mailBefore;
        private void CreateMailBefore(Mail mail)
        {
            // A cached, still-alive teaser is shown again; otherwise a child already named
            // UIFungusMailBefore is taken as the teaser, and only if none exists is the prefab
            // loaded.
            if (mailBefore == null)
            {
                mailBefore = transform.Find("UIFungusMailBefore");
                if (mailBefore == null)
                {//加载本地预制件
                    GameObject prefab = Resources.Load<GameObject>("UI/FungusUI/Mail/UIFungusMailBefore");
                    // One closure serves both load paths; it reads the captured prefab variable,
                    // which the bundle callback assigns before calling it.
                    UnityAction action = delegate()
                    {
                        mailBefore = UnityEngine.Object.Instantiate<GameObject>(prefab).transform;
                        mailBefore.name = "UIFungusMailBefore";
                        // SetParent keeps world position by default, so the offsets, anchored
                        // position and scale are reset afterwards to lay the panel on its anchors
                        // at unit scale.
                        mailBefore.SetParent(transform);
                        RectTransform rectTransform = mailBefore.GetComponent<RectTransform>();
                        rectTransform.offsetMax = Vector2.zero;
                        rectTransform.offsetMin = Vector2.zero;
                        rectTransform.anchoredPosition3D = Vector3.zero;
                        mailBefore.localScale = Vector3.one;
                        // The click listener captures the mail of this call, and the full panel
                        // opens with that mail.
                        Button closeBtn = this.GetComponentByPath<Button>("UIFungusMailBefore");
                        closeBtn?.onClick.AddListener(delegate ()
                        {
                            CreateFungusMail(mail);
                        });
                        FungusMailBeforeShow();
                    };
                    if (prefab == null)
                    {//加载AssetBundle的预制件
                        // The bundle load is asynchronous, so the teaser appears only when the
                        // callback runs; until then mailBefore stays null and another call would
                        // start a second load.
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "UI/FungusUI/Mail/uifungusmailbefore", delegate (Bundle bundle)
                        {
                            prefab = bundle.LoadAsset<GameObject>("UIFungusMailBefore");
                            action();
                        }, null, true);
                    }
                    else
                    {
                        action();
                    }
                }
            }
            else
            {
                FungusMailBeforeShow();
            }
        }
        private void FungusMailBeforeShow()
        {
            // Also reached for a teaser that was cached but hidden.
            if (!mailBefore.gameObject.activeSelf)
            {
                mailBefore.gameObject.SetActive(true);
            }
            Transform mailtp = mailBefore.Find("mail");
            // Fades the "mail" child's alpha to 1 over one second.
            LeanTween.alpha(mailtp as RectTransform, 1, (float)1);
        }
        private void CreateFungusMail(Mail mail)
        {
            if (fungusMail == null)
            {
                fungusMail = transform.Find("UIFungusMail");
                if (fungusMail == null)
                {//加载本地预制件
                    GameObject prefab = Resources.Load<GameObject>("UI/FungusUI/Mail/UIFungusMail");
                    UnityAction action = delegate ()
                    {
                        fungusMail = UnityEngine.Object.Instantiate<GameObject>(prefab).transform;
                        fungusMail.name = "UIFungusMail";
                        fungusMail.SetParent(transform);
                        RectTransform rectTransform = fungusMail.GetComponent<RectTransform>();
                        rectTransform.offsetMax = Vector2.zero;
                        rectTransform.offsetMin = Vector2.zero;
                        rectTransform.anchoredPosition3D = Vector3.zero;
                        fungusMail.localScale = Vector3.one;

                        if (receiveName == null)
                        {
                            // Paths are relative to this controller, so they resolve inside the
                            // panel just parented under it.
                            receiveName = this.GetComponentByPath<Text>("UIFungusMail/receiveName");
                        }
                        if (desc == null)
                        {
                            desc = this.GetComponentByPath<Text>("UIFungusMail/desc");
                        }
                        if (sendName == null)
                        {
                            sendName = this.GetComponentByPath<Text>("UIFungusMail/sendName");
                        }
                        if (mailBtn == null)
                        {
                            // The button sits on the panel root; because mailBtn is cached,
                            // OnClose is added as a listener only once.
                            mailBtn = this.GetComponentByPath<Button>("UIFungusMail");
                            if (mailBtn != null)
                            {
                                mailBtn.onClick.AddListener(OnClose);
                            }
                        }
                        // The texts are filled before the font is applied; on the bundle path the
                        // font is swapped in later, when its callback runs.
                        FungusMailShow(mail);
                        //加载字体
                        Font pageObj = Resources.Load<Font>("Fonts/optimized");
                        if (pageObj == null)
                        {
                            Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", delegate (Bundle bundle)
                            {
                                pageObj = bundle.LoadAsset<Font>("optimized");
                                // GetComponentsInChildren skips inactive objects by default, so
                                // only active Text components receive the font.
                                Text[] texts = fungusMail.GetComponentsInChildren<Text>();
                                foreach (var text in texts)
                                {
                                    text.font = pageObj;
                                }
                            }, null, false);
                        }
                        else
                        {
                            Text[] texts = fungusMail.GetComponentsInChildren<Text>();
                            foreach (var text in texts)
                            {
                                text.font = pageObj;
                            }
                        }
                    };
                    if (prefab == null)
                    {//加载AssetBundle的预制件
                        Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "UI/FungusUI/Mail/uifungusmail", delegate (Bundle bundle)
                        {
                            prefab = bundle.LoadAsset<GameObject>("UIFungusMail");
                            action();
                        }, null, true);
                    }
                    else
                    {
                        action();
                    }
                }
            }
            else
            {
                FungusMailShow(mail);
            }
        }
        private void FungusMailShow(Mail mail)
        {
            // Needs fungusMail and the three labels to be set, which CreateFungusMail does before
            // its first call.
            if (!fungusMail.gameObject.activeSelf)
            {
                fungusMail.gameObject.SetActive(true);
            }
            if (mailBefore != null)
            {
                // Destroy takes effect at the end of the frame, so the teaser disappears once the
                // full mail is showing.
                UnityEngine.Object.Destroy(mailBefore.gameObject);
            }
            receiveName.text = mail.receiveName;
            desc.text = mail.desc;
            sendName.text = mail.sendName;
        }
        /// <summary>
        /// Wired to the full panel's click as well as being public.
        /// </summary>
        public void OnClose()
        {
            if (mailBefore != null)
            {
                Destroy(mailBefore.gameObject);
            }
            if (fungusMail != null)
            {
                fungusMail.gameObject.SetActive(false);
            }
            var eventDispatcher = FungusManager.Instance.EventDispatcher;
            // Raises a freshly constructed Mail, so Fungus listeners for Mail events are notified
            // after the panels are hidden.
            eventDispatcher.Raise(new Mail());
        }
    }
}
