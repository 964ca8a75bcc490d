/*
 * Shows one mail at a time from MailManager's MailJson, switching between the received and sent
 * lists with toggles. Each list keeps its own page index, so switching tabs returns to where that
 * list was left. Every toggle or arrow press changes isSend or a page index and then calls
 * CreateMail, which redraws the text fields and the arrow states from the current list. InitData
 * must run before InitBtn because InitBtn ends by drawing the first page from jsonObj. A font is
 * applied to every Text, taken from Resources or, if that is absent, from an asset bundle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIMailWindow : UIWindow
    {
        private MailJson jsonObj;
        /// <summary>
        /// False selects receiveMail, true selects sendMail; CreateMail and the arrow handlers all
        /// branch on it.
        /// </summary>
        private bool isSend = false;
        private Text receiveName;
        private Text desc;
        private Text sendName;
        private Text page;
        /// <summary>
        /// Zero-based index into receiveMail, shown to the user as index + 1.
        /// </summary>
        private int receivePage = 0;
        private int sendPage = 0;
        /// <summary>
        /// Each arrow is paired with a grey overlay image: a disabled Button component stops its
        /// clicks, and the enabled grey image shows that state.
        /// </summary>
        private Button leftBtn;
        private Image leftGrey;
        private Button rightBtn;
        private Image rightGrey;
        protected override void InitWindow(object arg = null)
        {
            InitData();
            InitBtn();
            // Resources.Load returns null when the font is not in Resources, which switches to the
            // asynchronous bundle load below.
            Font pageObj = Resources.Load<Font>("Fonts/optimized");
            if (pageObj == null)
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, "Fonts/optimized", (bundle) =>
                {
                    pageObj = bundle.LoadAsset<Font>("optimized");
                    // Inside the callback the fonts are applied once the bundle arrives, so text
                    // may briefly show in the prefab's font. GetComponentsInChildren without an
                    // argument skips inactive Text objects.
                    Text[] texts = transform.GetComponentsInChildren<Text>();
                    for (int i = 0; i < texts.Length; i++)
                    {
                        texts[i].font = pageObj;
                    }
                });
            }
            else
            {
                Text[] texts = transform.GetComponentsInChildren<Text>();
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i].font = pageObj;
                }
            }
        }

        private void InitData()
        {
            jsonObj = MailManager.getInstance().GetMailJson();
        }

        private void InitBtn()
        {
            Button closeBtn = this.GetComponentByPath<Button>("bg/home");
            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(OnClose);
            }

            Transform tts = this.GetComponentByPath<Transform>("bg/toggles");
            for (int i =0;i< tts.childCount; i++)
            {
                // Children without a Toggle are skipped, so other objects can sit under
                // bg/toggles.
                Toggle t = tts.GetChild(i).GetComponent<Toggle>();
                if (t != null)
                {
                    // t is declared inside the loop, so each lambda captures its own toggle. The
                    // listener fires on both turning on and turning off; OnToggle ignores the off
                    // case.
                    t.onValueChanged.AddListener((bool f) =>
                    {
                        OnToggle(t);
                    }
                        );
                }
             
            }

            leftBtn = this.GetComponentByPath<Button>("bg/btns/leftBtn");
            if (leftBtn != null)
            {
                leftBtn.onClick.AddListener(OnLeftBtn);
            }
            leftGrey = this.GetComponentByPath<Image>("bg/btns/leftBtn/grey");
            rightBtn = this.GetComponentByPath<Button>("bg/btns/rightBtn");
            if (rightBtn != null)
            {
                rightBtn.onClick.AddListener(OnRightBtn);
            }
            rightGrey = this.GetComponentByPath<Image>("bg/btns/rightBtn/grey");
            receiveName = this.GetComponentByPath<Text>("bg/item/receiveName");
            desc = this.GetComponentByPath<Text>("bg/item/desc");
            sendName = this.GetComponentByPath<Text>("bg/item/sendName");
            page = this.GetComponentByPath<Text>("bg/item/page");
            // Draws the received list first, since isSend starts false.
            CreateMail();

           
        }

        private void CreateMail()
        {
            if (!isSend)
            {
                CreateReceiveMail();
            }
            else
            {
                CreateSendMail();
            }
        }

        /// <summary>
        /// Arrow rules: with one mail both arrows are off; on the first page only right is on; on
        /// the last page only left is on; otherwise both are on. For example, with 3 mails on index
        /// 2, left is on, right is off, and the page reads 3. A null or empty list clears every
        /// field and turns both arrows off.
        /// </summary>
        private void CreateReceiveMail()
        {
            if (jsonObj.receiveMail != null && jsonObj.receiveMail.Count > 0)
            {
                if (jsonObj.receiveMail.Count == 1)
                {
                    leftBtn.enabled = false;
                    leftGrey.enabled = true;
                    rightBtn.enabled = false;
                    rightGrey.enabled = true;
                }
                else
                {
                    if (receivePage == 0)
                    {
                        leftBtn.enabled = false;
                        leftGrey.enabled = true;
                        rightBtn.enabled = true;
                        rightGrey.enabled = false;
                    }
                    else if (receivePage >= jsonObj.receiveMail.Count-1)
                    {
                        rightBtn.enabled = false;
                        rightGrey.enabled = true;
                        leftBtn.enabled = true;
                        leftGrey.enabled = false;
                    }
                    else 
                    {
                        leftBtn.enabled = true;
                        leftGrey.enabled = false;
                        rightBtn.enabled = true;
                        rightGrey.enabled = false;
                    }
                }
                Mail sm = jsonObj.receiveMail[receivePage];
                receiveName.text = sm.receiveName;
                desc.text = sm.desc;
                sendName.text = sm.sendName;
                page.text = (receivePage+1).ToString();

            }
            else
            {
                receiveName.text = string.Empty;
                desc.text = string.Empty;
                sendName.text = string.Empty;
                page.text = string.Empty;
                leftBtn.enabled = false;
                leftGrey.enabled = true;
                rightBtn.enabled = false;
                rightGrey.enabled = true;
            }
        }

        /// <summary>
        /// Same layout and arrow rules as CreateReceiveMail, applied to sendMail and sendPage.
        /// </summary>
        private void CreateSendMail()
        {

            if (jsonObj.sendMail != null && jsonObj.sendMail.Count > 0)
            {
                if (jsonObj.sendMail.Count == 1)
                {
                    leftBtn.enabled = false;
                    leftGrey.enabled = true;
                    rightBtn.enabled = false;
                    rightGrey.enabled = true;
                }
                else
                {
                    if (sendPage == 0)
                    {
                        leftBtn.enabled = false;
                        leftGrey.enabled = true;
                        rightBtn.enabled = true;
                        rightGrey.enabled = false;
                    }
                    else if (sendPage >= jsonObj.sendMail.Count - 1)
                    {
                        rightBtn.enabled = false;
                        rightGrey.enabled = true;
                        leftBtn.enabled = true; 
                        leftGrey.enabled = false;
                    }
                    else
                    {
                        leftBtn.enabled = true;
                        leftGrey.enabled = false;
                        rightBtn.enabled = true;
                        rightGrey.enabled = false;
                    }
                }
                Mail sm = jsonObj.sendMail[sendPage];
                receiveName.text = sm.receiveName;
                desc.text = sm.desc;
                sendName.text = sm.sendName;
                page.text = (sendPage+1).ToString();
            }
            else
            {
                receiveName.text = string.Empty;
                desc.text = string.Empty;
                sendName.text = string.Empty;
                page.text = string.Empty;
                leftBtn.enabled = false;
                leftGrey.enabled = true;
                rightBtn.enabled = false;
                rightGrey.enabled = true;
            }
        }

        /// <summary>
        /// The list is chosen by the toggle's GameObject name: Toggle1 shows received mail, Toggle2
        /// shows sent mail, and any other name does nothing.
        /// </summary>
        private void OnToggle(Toggle t)
        {
            if (t.isOn)
            {
                switch (t.name)
                {
                    case "Toggle1":
                        isSend = false;
                        CreateMail();
                        Debug.Log("Toggle1");
                        break;
                    case "Toggle2":
                        isSend = true;
                        CreateMail();
                        Debug.Log("Toggle2");
                        break;
                }
            }
        }

        /// <summary>
        /// Steps back only while the index is above 0, and still redraws when nothing changed. For
        /// example, index 2 becomes 1, while index 0 stays 0.
        /// </summary>
        private void OnLeftBtn()
        {
            if (!isSend)
            {
                if (receivePage > 0 && receivePage <= jsonObj.receiveMail.Count-1)
                {
                    receivePage--;
                }
            }
            else
            {
                if (sendPage > 0 && sendPage <= jsonObj.sendMail.Count-1)
                {
                    sendPage--;
                }
            }
            CreateMail();
        }

        /// <summary>
        /// Steps forward only while the index is below Count − 1. For example, with 3 mails, index
        /// 1 becomes 2, while index 2 stays 2.
        /// </summary>
        private void OnRightBtn()
        {
            if (!isSend)
            {
                if (receivePage >= 0 && receivePage < jsonObj.receiveMail.Count-1)
                {
                    receivePage++;
                }
            }
            else
            {
                if (sendPage >= 0 && sendPage < jsonObj.sendMail.Count-1)
                {
                    sendPage++;
                }
            }
            CreateMail();
        }

        private void OnClose()
        {
            UIController.Instance.CloseCurrentWindow();
        }
    }
}
