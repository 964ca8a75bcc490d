/*
 * Keeps chat history per contact and saves it as JSON with FullSerializer. Messages for the
 * current conversation collect in nowMsg after NowName is set; FungusRecordData then appends a
 * copy of them to that contact's stored list, unless a stored message already has an ID equal to
 * NowBlockName. Init builds the file path and loads the saved map; RecordData writes the map back
 * and registers the file with TextInfoManager.
 */
using System.Collections.Generic;
using FullSerializer;
using Newtonsoft.Json;
using System.IO;

namespace ALDELIX
{
    /// <summary>
    /// One chat message: type decides whether textContent or resource is used, and ID is compared
    /// against the block name when checking for repeats.
    /// </summary>
    public class WechatMsg
    {
        public enum Type
        {
            TEXT,
            VOICE,
            IMAGE
        }

        public Type type;
        public string ID;
        public string contact;
        public string textContent;
        public bool isPlayerMsg;
        public string resource;
    }

    public class WechatManager : COMSingleton<WechatManager>
    {
        /// <summary>
        /// 常数定义
        /// </summary>
        string _jsonFilePath = string.Empty;
        string _textName = "wechat.json";
        string _savePath = string.Empty;

        /// <summary>
        /// Current contact; set through NowName, which also empties nowMsg.
        /// </summary>
        string nowName = string.Empty;
        string nowBlockName = string.Empty;

        /// <summary>
        /// Messages collected for the current contact since NowName was last set.
        /// </summary>
        List<WechatMsg> nowMsg; // 当前联系人谈条
        Dictionary<string, List<WechatMsg>> contactMsgMap;   //联系人和聊天内容

        public override void Init()
        {
            base.Init();
            _jsonFilePath = CommonData.LocalArchiveDataPath + "wechat.json";
            _textName = "wechat.json";
            _savePath = string.Empty;
            StreamFile.CheckFolders(CommonData.GetBookId() + "/" + CommonData.GetUserId() + "/" + _textName);
            ReadFromFile();
        }

        /// <summary>
        /// An existing map is kept when the file is missing or empty; otherwise the file's content
        /// replaces the whole map.
        /// </summary>
        public void ReadFromFile(string path = null)
        {
            if (path == null)
            {
                path = _jsonFilePath;
            }
            if (contactMsgMap == null)
            {
                contactMsgMap = new Dictionary<string, List<WechatMsg>>();
            }
            if (File.Exists(path))
            {
                string text_str = File.ReadAllText(path);
                if (!string.IsNullOrEmpty(text_str))
                {
                    contactMsgMap = FullSerializerAPI.Deserialize(typeof(Dictionary<string, List<WechatMsg>>), text_str) as Dictionary<string, List<WechatMsg>>;
                }
            }
        }

        public Dictionary<string, List<WechatMsg>> GetContactMsgMap()
        {
            return contactMsgMap;
        }

        public List<WechatMsg> GetNowMsg()
        {
            return nowMsg;
        }

        public string NowName
        {
            get
            {
                return nowName;
            }
            // Setting a name, even the same one, clears nowMsg, so it must be set before
            // PushMessage and after a block has been recorded.
            set
            {
                nowName = value;
                if (nowMsg == null)
                    nowMsg = new List<WechatMsg>();
                nowMsg.Clear();
            }
        }

        public string NowBlockName
        {
            get
            {
                return nowBlockName;
            }
            set
            {
                nowBlockName = value;
            }
        }

        /// <summary>
        /// 存入新的消息
        /// </summary>
        /// <param name="msg"></param>
        public void PushMessage(WechatMsg msg)
        {
            // Requires NowName to have been set at least once, because nowMsg stays null until
            // then.
            nowMsg.Add(msg);
        }

        /// <summary>
        /// 先加载文件，并写入文件存储
        /// </summary>
        public void ReadData(string path)
        {
            // A null path resets to an empty map; either way the result is written to the default
            // file.
            if (path != null)
            {
                ReadFromFile(path);
            }
            else
            {
                contactMsgMap = new Dictionary<string, List<WechatMsg>>();
            }
            RecordData();
        }

        /// <summary>
        /// 直接写文档
        /// </summary>
        public void RecordData(string path)
        {
            string json_str = FullSerializerAPI.Serialize(typeof(Dictionary<string, List<WechatMsg>>), contactMsgMap, false);
            File.WriteAllText(path, json_str);
        }

        /// <summary>
        /// fungus步骤
        /// </summary>
        public void FungusRecordData()
        {
            if (CheckSameData())   //检查channel和block是否相同，相同则等于没播放过
                return;
            if (contactMsgMap.ContainsKey(nowName))
            {
                // A copy is stored so that clearing nowMsg on the next NowName change does not
                // empty the saved history.
                contactMsgMap[nowName].AddRange(new List<WechatMsg>(nowMsg));
            }
            else
            {
                contactMsgMap.Add(nowName, new List<WechatMsg>(nowMsg));
            }
            RecordData();
        }

        /// <summary>
        /// Example: if the contact already holds a message whose ID equals NowBlockName, the block
        /// counts as already played and nothing is appended or saved.
        /// </summary>
        bool CheckSameData()
        {
            if (contactMsgMap.ContainsKey(nowName))
            {
                List<WechatMsg> contactList = contactMsgMap[nowName];
                for (int i = 0; i < contactList.Count; i++)
                {
                    if (contactList[i].ID.Equals(NowBlockName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 存储数据
        /// </summary>
        public void RecordData()
        {
            string json_str = FullSerializerAPI.Serialize(typeof(Dictionary<string, List<WechatMsg>>), contactMsgMap, false);
            File.WriteAllText(_jsonFilePath, json_str);

            TextInfoManager.getInstance().AddTextInfo(_textName, _savePath);
        }

        public int GetContactMsgMapCount()
        {
            return contactMsgMap.Count;
        }

        /// <summary>
        /// True when at least one contact has stored messages.
        /// </summary>
        public bool GetOpen()
        {
            if (contactMsgMap.Count <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
