/*
 * Keeps the player's received and sent mail lists in memory, loaded from mail.json under the local
 * archive path when Init runs. Adding a mail puts it at the front of its list unless a mail with
 * the same commondId is already there. Each successful add rewrites the whole file and registers
 * it with TextInfoManager. Init must run before the getters and add methods, because they read
 * jsonObj without a null check.
 */
namespace ALDELIX
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class MailManager : COMSingleton<MailManager>
    {
        private string _jsonFilePath;
        private string _textName;
        private string _savePath;
        private MailJson jsonObj;


        public static MailManager getInstance()
        {
            return MailManager.Instance;
        }

        /// <summary>
        /// The file path is LocalArchiveDataPath followed directly by mail.json, since _savePath is
        /// empty. The folder check is given a book and user relative path built separately.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _textName = "mail.json";
            _savePath = string.Empty;
            _jsonFilePath = CommonData.LocalArchiveDataPath + _savePath + this._textName;
            StreamFile.CheckFolders(CommonData.GetBookId() + "/" + CommonData.GetUserId() + "/" + _textName);

            ReadData();
        }

        /// <summary>
        /// Starts from two empty lists. A file that exists and is non-empty replaces the whole
        /// object with its parsed contents. An empty file keeps the empty lists.
        /// </summary>
        private void ReadData()
        {
            if (jsonObj == null)
            {
                jsonObj = new MailJson();
                jsonObj.receiveMail = new List<Mail>();
                jsonObj.sendMail = new List<Mail>();
            }
            if (File.Exists(this._jsonFilePath))
            {
                string str = System.IO.File.ReadAllText(this._jsonFilePath);
                if (!string.IsNullOrEmpty(str))
                {
                    jsonObj = FullSerializerAPI.Deserialize(typeof(MailJson), str) as MailJson;
                }
            }
        }

        public MailJson GetMailJson()
        {
            return jsonObj;
        }

        /// <summary>
        /// True when at least one of the two lists holds a mail; a missing object or null lists
        /// count as empty.
        /// </summary>
        public bool GetOpen()
        {
            if (jsonObj == null || ((jsonObj.receiveMail == null || jsonObj.receiveMail.Count == 0) && (jsonObj.sendMail == null || jsonObj.sendMail.Count==0)))
            {
                return false;
            }
            return true;
        }

        public List<Mail> GetReceiveMail()
        {
            return jsonObj.receiveMail;
        }

        public List<Mail> GetSendMail()
        {
            return jsonObj.sendMail;
        }


        /// <summary>
        /// New mail goes to index 0, so the list runs newest first. A duplicate commondId is
        /// dropped without rewriting the file.
        /// </summary>
        public void AddReceiveMail(Mail mail)
        {
            bool isExist = CheckMailInList(jsonObj.receiveMail, mail);
            if (isExist)
            {
                return;
            }
            jsonObj.receiveMail.Insert(0, mail);
            RecordData();
        }

        /// <summary>
        /// Same rule as AddReceiveMail, applied to the sent list.
        /// </summary>
        public void AddSendMail(Mail mail)
        {
            bool isExist = CheckMailInList(jsonObj.sendMail, mail);
            if (isExist)
            {
                return;
            }
            jsonObj.sendMail.Insert(0,mail);
            RecordData();
        }

        /// <summary>
        /// Linear scan that compares commondId only; the other fields of the mail are ignored.
        /// </summary>
        public bool CheckMailInList(List<Mail> list, Mail mail)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].commondId == mail.commondId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With no argument, writes the in-memory object. A passed object is written to the same
        /// file without replacing jsonObj, so memory and disk can differ until the next ReadData.
        /// </summary>
        public void RecordData(MailJson json=null)
        {
            if (json == null)
            {
                json = jsonObj;
            }

            string content = FullSerializerAPI.Serialize(typeof(MailJson), json, false, true);
            File.WriteAllText(this._jsonFilePath, content);
            // Registers the file name and its relative folder, here empty, with TextInfoManager
            // after every write.
            TextInfoManager.getInstance().AddTextInfo(_textName, _savePath);
        }
        
    }
}
