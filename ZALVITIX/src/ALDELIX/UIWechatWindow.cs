/*
 * Shows a chat screen fed by WechatManager and EventDispatcher. Awake caches the cell resource
 * names and the contact list, message list and toggle group. InitWindow takes the per-contact
 * message map, shows the touch mask when NowName is set, subscribes to message and quit events,
 * and builds the contact column. CreateRight is the public entry that clears and refills the
 * message column for one contact. Wechat_UI_Msg events append single cells through AddRight. Every
 * cell prefab comes through LoadObject, which tries Resources and then an asset bundle, so cells
 * can appear after the calling method returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Fungus;

namespace ALDELIX
{
    public class UIWechatWindow : UIWindow
    {
        public MenuDialog options;

        /// <summary>
        /// Shown exactly when WechatManager.NowName is non-empty at InitWindow or AddLeft.
        /// </summary>
        public GameObject touchMask;
        private Transform leftContent;
        private Transform rightContent;
        private ToggleGroup leftToggleGroup;
        private string cellPath;
        /// <summary>
        /// Indexed by the same ids as CheckObject: 0 contact row, 1 to 3 contact image, text and
        /// voice, 4 to 6 own image, text and voice.
        /// </summary>
        private string[] cells;
        private GameObject contactCell;
        private GameObject contactImageCell;
        private GameObject contactMessageCell;
        private GameObject contactVoiceCell;
        private GameObject myImageCell;
        private GameObject myMessageCell;
        private GameObject myVoiceCell;

        public void OnMaskClick()
        {
            Debug.Log("OnMaskClick");
            // Carries no payload; whatever listens decides what advancing means.
            Singleton<EventDispatcher>.Instance.TriggerEvent(new BaseEventArgs(EnumEventType.Wechat_Command_Next));
        }

        /// <summary>
        /// Maps contact name to messages; taken from WechatManager in InitWindow and used as the
        /// source for both columns.
        /// </summary>
        private Dictionary<string, List<WechatMsg>> contactMsgMap;

        void Awake()
        {
            cellPath = "UI/Wechat/";
            cells = new string[]
            {
                "ContactCell", "ContactImageCell", "ContactMessageCell", "ContactVoiceCell", "MyImageCell",
                "MyMessageCell", "MyVoiceCell"
            };
            leftContent = transform.GetComponentByPath<Transform>("bg/Contacts/Content");
            leftContent.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
            rightContent = transform.GetComponentByPath<Transform>("bg/right/Messages/Content");
            leftToggleGroup = transform.GetComponentByPath<ToggleGroup>("bg/Contacts");
        }

        protected override void InitWindow(object arg = null)
        {
            contactMsgMap = COMSingleton<WechatManager>.Instance.GetContactMsgMap();
            var home = this.GetComponentByPath<Button>("bg/home");
            if (home != null)
            {
                home.onClick.AddListener(() => {
                OnCloseBtn();
                });
            }

            // The mask follows NowName: shown when non-empty, hidden when empty.
            if (COMSingleton<WechatManager>.Instance.NowName.Length > 0)
            {
                touchMask.SetActive(true);
            }
            else
            {
                touchMask.SetActive(false);
            }

            // Paired with the RemoveListener calls in OnDestroy, which take the same two handlers.
            Singleton<EventDispatcher>.Instance.AddListener(EnumEventType.Wechat_UI_Msg, AddRight);
            Singleton<EventDispatcher>.Instance.AddListener(EnumEventType.Wechat_UI_Quit, OnCloseBtn);
            leftContent.transform.localEulerAngles = Vector3.zero;
            CreateLeft();
        }

        // 生成左侧联系人
        void CreateLeft()
        {
            // Walks the map in enumeration order, giving the n-th contact child n of leftContent.
            // Existing children are reused and reactivated, and missing ones are cloned. Each cell
            // is named after its contact so AddLeft can find it with Find.
            Dictionary<string, List<WechatMsg>>.Enumerator it = contactMsgMap.GetEnumerator();
            var i = 0;
            while (it.MoveNext())
            {
                string weName = it.Current.Key;
                // Copied for the callback, which may run later from the bundle loader after i has
                // moved on.
                int index = i;
                LoadObject(0, (obj) =>
                {
                    GameObject contactCell = null;
                    Debug.Log("index====" + index);
                    if (leftContent.childCount <= index)
                    {
                        contactCell = GameObject.Instantiate(obj) as GameObject;
                        contactCell.transform.SetParent(leftContent);
                        contactCell.transform.GetComponent<ContactCellCallback>().Init(this, weName);
                    }
                    else
                    {
                        contactCell = leftContent.GetChild(index).gameObject;
                        contactCell.SetActive(true);
                        contactCell.transform.SetParent(leftContent);
                        contactCell.transform.GetComponent<ContactCellCallback>().Init(this, weName);
                    }
                    
                    contactCell.name = weName;
                    if (weName == COMSingleton<WechatManager>.Instance.NowName)
                    {
                        contactCell.GetComponent<Toggle>().isOn = true;
                        // With more than 4 children the list is offset to y = 120 × (children −
                        // 4); 6 children gives 240.
                        if (leftContent.childCount > 4)
                        {
                            RectTransform rect = leftContent.transform.GetComponent<RectTransform>();
                            rect.anchoredPosition = new Vector3(rect.anchoredPosition.x,
                                120 * (leftContent.childCount - 4), 0);
                        }
                    }
                    else if (index == 0)
                    {
                        // With no current contact, the first contact in the map is selected
                        // instead.
                        if (COMSingleton<WechatManager>.Instance.NowName == null ||
                            COMSingleton<WechatManager>.Instance.NowName.Length <= 0)
                        {
                            contactCell.GetComponent<Toggle>().isOn = true;
                        }
                    }
                });
                i++;
            }

            // Hides leftover children beyond the map size, for example from a longer earlier list.
            for (int j = i; j < leftContent.childCount; j++)
            {
                leftContent.GetChild(j).gameObject.SetActive(false);
            }
            // A current contact with no messages yet gets a new cell through AddLeft, which
            // returns at once on an empty name.
            if (!contactMsgMap.ContainsKey(COMSingleton<WechatManager>.Instance.NowName))
            {
                AddLeft();
            }
        }

        void CreateLeftIE()
        {
        }

        //添加chat框
        void AddLeft(BaseEventArgs args = null)
        {
            if (COMSingleton<WechatManager>.Instance.NowName.Length <= 0)
            {
                return;
            }
            string contactName = COMSingleton<WechatManager>.Instance.NowName;
            touchMask.SetActive(true);
            // A known contact is selected by finding its cell by name. A new one reuses the child
            // at position contactMsgMap.Count, the first slot after the mapped contacts, when it
            // exists, or clones the prefab. The cell is then selected and the list offset as in
            // CreateLeft.
            if (contactMsgMap.ContainsKey(contactName))
            {
                Transform go = leftContent.Find(contactName);
                go.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                LoadObject(0, (obj) =>
                {
                    GameObject contactCell;
                    if (leftContent.childCount <= contactMsgMap.Count) //动态开启聊天框
                    {
                        contactCell = GameObject.Instantiate(obj) as GameObject;
                        contactCell.transform.SetParent(leftContent);
                        contactCell.transform.GetComponent<ContactCellCallback>().Init(this, contactName);
                    }
                    else
                    {
                        //避免生成ContactCell只是设置SetActive(false)，并没有实际删除
                        contactCell = leftContent.GetChild(contactMsgMap.Count).gameObject;
                        contactCell.SetActive(true);
                        contactCell.transform.SetParent(leftContent);
                        contactCell.transform.GetComponent<ContactCellCallback>().Init(this, contactName);
                    }
                    //添加regoin，设置focus
                    contactCell.GetComponent<Toggle>().isOn = true;
                    if (leftContent.childCount > 4)
                    {
                        RectTransform rect = leftContent.transform.GetComponent<RectTransform>();
                        rect.anchoredPosition = new Vector3(rect.anchoredPosition.x, 120 * (leftContent.childCount - 4),
                            0);
                    }
                });
            }
        }


        // 更新left内容高度
        public void UpdateLeftContentSize()
        {
            StartCoroutine(UpdateLeftContent());
        }

        private IEnumerator UpdateLeftContent()
        {
            // Switching the ContentSizeFitter off for 0.3 seconds and back on makes it recompute
            // the content size when re-enabled.
            leftContent.GetComponent<ContentSizeFitter>().enabled = false;
            yield return new WaitForSeconds(0.3f);
            leftContent.GetComponent<ContentSizeFitter>().enabled = true;
        }

        // 生成右侧聊天内容
        public void CreateRight(string name)
        {
            // Destroys every message cell, then rebuilds from message 0.
            ClearRightChild();
            CreateRightIE(name, 0);
        }

        public void CreateRightIE(string name, int i)
        {
            // Builds one message per step and continues from inside the load callback, so cells
            // are added in list order even when a prefab comes from a bundle. A message whose ID
            // equals NowBlockName gets no cell and the walk moves on.
            if (contactMsgMap.ContainsKey(name))
            {
                List<WechatMsg> nowMsg = contactMsgMap[name];
                if (nowMsg[i].ID.Equals(COMSingleton<WechatManager>.Instance.NowBlockName))
                {
                    if (i < nowMsg.Count - 1)
                    {
                        CreateRightIE(name, i + 1);
                    }
                }
                else
                {
                    int index = i;
                    UnityAction<GameObject> callback = (obj) =>
                    {
                        GameObject messageCell = GameObject.Instantiate(obj) as GameObject;
                        messageCell.transform.SetParent(rightContent);
                        messageCell.transform.GetComponent<MessageCellCallback>().Init(this, nowMsg[index]);
                        if (index < nowMsg.Count - 1)
                        {
                            CreateRightIE(name, index + 1);
                        }
                    };
                    WechatMsg msg = nowMsg[i];
                    // Messages whose contact equals the shown name use ids 1 to 3, others 4 to 6;
                    // within each group, IMAGE, then TEXT, then any other type.
                    if (msg.contact.Equals(name))
                    {
                        if (msg.type == WechatMsg.Type.IMAGE)
                        {
                            LoadObject(1, callback);
                        }
                        else if (msg.type == WechatMsg.Type.TEXT)
                        {
                            LoadObject(2, callback);
                        }
                        else
                        {
                            LoadObject(3, callback);
                        }
                    }
                    else
                    {
                        if (msg.type == WechatMsg.Type.IMAGE)
                        {
                            LoadObject(4, callback);
                        }
                        else if (msg.type == WechatMsg.Type.TEXT)
                        {
                            LoadObject(5, callback);
                        }
                        else
                        {
                            LoadObject(6, callback);
                        }
                    }
                }
            }
        }

        private void AddRight(BaseEventArgs args)
        {
            // The args must be EventArgsOne<WechatMsg>, or the cast throws.
            EventArgsOne<WechatMsg> eo = (EventArgsOne<WechatMsg>) args;
            WechatMsg msg = eo.param1;
            UnityAction<GameObject> callback = (obj) => {
                GameObject messageCell = GameObject.Instantiate(obj) as GameObject;
                messageCell.transform.SetParent(rightContent);
                messageCell.transform.GetComponent<MessageCellCallback>().Init(this, msg);
            };
            // The side is chosen against NowName, and the cell is appended to whatever column is
            // shown.
            if (msg.contact.Equals(COMSingleton<WechatManager>.Instance.NowName))
            {
                if (msg.type == WechatMsg.Type.IMAGE)
                {
                    LoadObject(1, callback);
                }
                else if (msg.type == WechatMsg.Type.TEXT)
                {
                    LoadObject(2, callback);
                }
                else
                {
                    LoadObject(3, callback);
                }
            }
            else
            {
                if (msg.type == WechatMsg.Type.IMAGE)
                {
                    LoadObject(4, callback);
                }
                else if (msg.type == WechatMsg.Type.TEXT)
                {
                    LoadObject(5, callback);
                }
                else
                {
                    LoadObject(6, callback);
                }
            }
        }

        public ToggleGroup GetLeftToggleGroup()
        {
            return leftToggleGroup;
        }

        private void ClearRightChild()
        {
            List<Transform> childs = new List<Transform>();
            // Collects children before destroying them in reverse. Destroy is deferred to the end
            // of the frame, so childCount stays unchanged until then.
            for (int i = 0; i < rightContent.childCount; i++)
            {
                childs.Add(rightContent.GetChild(i));
            }

            for (int i = childs.Count - 1; i >= 0; i--)
            {
                Destroy(childs[i].gameObject);
            }
        }

        private GameObject CheckObject(int id)
        {
            // Maps a cell id to its cached prefab field; ids outside 0 to 6 give null.
            switch (id)
            {
                case 0:
                    return contactCell;
                case 1:
                    return contactImageCell;
                case 2:
                    return contactMessageCell;
                case 3:
                    return contactVoiceCell;
                case 4:
                    return myImageCell;
                case 5:
                    return myMessageCell;
                case 6:
                    return myVoiceCell;
                default: return null;
            }
        }

        private void LoadObject(int id, UnityAction<GameObject> callback)
        {
            // Tries the cached field, then Resources at cellPath plus the name, then an asset
            // bundle named by the lowercased path, loading the asset by its original name.
            // Example: id 2 tries Resources "UI/Wechat/ContactMessageCell", then bundle
            // "UI/Wechat/contactmessagecell".
            GameObject obj = CheckObject(id);
            if (obj == null)
            {
                obj = Resources.Load(cellPath + cells[id]) as GameObject;
            }
            else
            {
                callback(obj);
            }

            if (obj == null)
            {
                string name = cells[id].ToLower();
                name = cellPath + name;
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, name, (bundle) =>
                {
                    obj = bundle.LoadAsset<GameObject>(cells[id]);
                    callback(obj);
                }, null, true);
            }
            else
            {
                callback(obj);
            }
        }

        /// <summary>
        /// The optional args let it serve as the Wechat_UI_Quit listener and as a direct call from
        /// the home button.
        /// </summary>
        private void OnCloseBtn(BaseEventArgs args = null)
        {
            UIController.Instance.CloseCurrentWindow();
        }

        void OnDestroy()
        {
            // Unsubscribes the two handlers added in InitWindow so the dispatcher stops calling
            // into this destroyed window.
            Singleton<EventDispatcher>.Instance.RemoveListener(EnumEventType.Wechat_UI_Msg, AddRight);
            Singleton<EventDispatcher>.Instance.RemoveListener(EnumEventType.Wechat_UI_Quit, OnCloseBtn);
        }
    }
}
