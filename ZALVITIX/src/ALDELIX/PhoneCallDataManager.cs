using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ALDELIX
{
    /// <summary>
    /// Who is calling, as the phone-call window shows it when it opens.
    /// </summary>
    public class PhoneCallIncomingData
    {
        public string CharacterName;
    }

    /// <summary>
    /// One spoken line of a call.
    /// </summary>
    public class PhoneCallDialogData
    {
        public string CharacterName;
        public string Content;
        public AudioClip VoiceOverClip;
    }

    /// <summary>
    /// One finished call: the caller, its lines as "name：content", and whether the player has seen
    /// it in the call records.
    /// </summary>
    [Serializable]
    public class PhoneCallRecord
    {
        public string CharacterName;
        public List<string> Lines = new List<string>();
        public bool IsRead;
    }

    /// <summary>
    /// The finished calls by call id (scene and block of the call).
    /// </summary>
    [Serializable]
    public class PhoneCallRecords
    {
        public Dictionary<string, PhoneCallRecord> DataDict = new Dictionary<string, PhoneCallRecord>();
    }

    /// <summary>
    /// Keeps the call records and saves them to phonecall.json in the local archive path. The
    /// phone-call commands build the current call; it is recorded when the call hangs up.
    /// </summary>
    public class PhoneCallDataManager : COMSingleton<PhoneCallDataManager>
    {
        private string _jsonFilePath = string.Empty;
        private string _textName = "phonecall.json";
        private string _savePath = string.Empty;

        private PhoneCallRecords records;
        private string currentCallId;
        private PhoneCallRecord currentCall;

        public PhoneCallRecords Records
        {
            get { return records; }
        }

        public override void Init()
        {
            base.Init();
            _jsonFilePath = CommonData.LocalArchiveDataPath + _textName;
            StreamFile.CheckFolders(CommonData.GetBookId() + "/" + CommonData.GetUserId() + "/" + _textName);
            records = new PhoneCallRecords();
            ReadFromFile(_jsonFilePath);
        }

        private void ReadFromFile(string path)
        {
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                if (!string.IsNullOrEmpty(text))
                {
                    records = FullSerializerAPI.Deserialize(typeof(PhoneCallRecords), text) as PhoneCallRecords;
                }
            }
        }

        /// <summary>
        /// Takes the records of a save file, or none for a new game when no path is given, and
        /// writes them to phonecall.json at once.
        /// </summary>
        public void ReadData(string path = null)
        {
            records = new PhoneCallRecords();
            if (path != null)
            {
                ReadFromFile(path);
            }
            RecordData();
        }

        /// <summary>
        /// Writes the records to the given file only (a save slot).
        /// </summary>
        public void RecordData(string path)
        {
            File.WriteAllText(path, FullSerializerAPI.Serialize(typeof(PhoneCallRecords), records, false));
        }

        /// <summary>
        /// Writes phonecall.json and registers it for upload.
        /// </summary>
        public void RecordData()
        {
            RecordData(_jsonFilePath);
            TextInfoManager.getInstance().AddTextInfo(_textName, _savePath);
        }

        /// <summary>
        /// True while a recorded call has not been seen in the call records.
        /// </summary>
        public bool ShowRed()
        {
            foreach (PhoneCallRecord record in records.DataDict.Values)
            {
                if (!record.IsRead)
                {
                    return true;
                }
            }
            return false;
        }

        public void MarkAllRead()
        {
            foreach (PhoneCallRecord record in records.DataDict.Values)
            {
                record.IsRead = true;
            }
            RecordData();
        }

        public void StartCall(string callId, string characterName)
        {
            currentCallId = callId;
            currentCall = new PhoneCallRecord { CharacterName = characterName };
        }

        public void AddDialog(PhoneCallDialogData dialog)
        {
            if (currentCall != null)
            {
                currentCall.Lines.Add(dialog.CharacterName + "：" + dialog.Content);
            }
        }

        /// <summary>
        /// Records the current call. A call already recorded under its id (a replayed block) is
        /// kept as it was.
        /// </summary>
        public void EndCall()
        {
            if (currentCall == null)
            {
                return;
            }
            if (!records.DataDict.ContainsKey(currentCallId))
            {
                records.DataDict.Add(currentCallId, currentCall);
                RecordData();
            }
            currentCall = null;
            currentCallId = null;
        }
    }
}
