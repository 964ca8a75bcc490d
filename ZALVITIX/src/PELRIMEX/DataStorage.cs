/*
 * Keeps per-book play statistics, click counts and stay time, in two dictionaries keyed by book
 * ID: _allPlayData holds running totals mirrored to PlayerPrefs as JSON, and _pendingPlayData
 * holds amounts still to be sent. SavePlayData adds a sample to both and writes the totals to
 * prefs, while ReadDataFromPrefs loads stored totals into both. Callers read and clear the pending
 * set and call RemovePlayData after a send succeeds, which subtracts the sent amounts from the
 * totals and rewrites prefs. Adding never replaces an entry: amounts for a book already present
 * are summed into it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core.Json.Linq;
using UnityEngine;

//StayTime 和 ClickCount采用累加值

namespace PELRIMEX
{
    [System.Serializable]
    public class PELRIMEXPlayData
    {
        public string bookID;
        public int clickCount;
        public float stayTime;

        public PELRIMEXPlayData() { }

        /// <summary>
        /// All three fields are value types or strings, so the copy can be changed without touching
        /// the source.
        /// </summary>
        public PELRIMEXPlayData(PELRIMEXPlayData data)
        {
            //浅复制
            this.bookID = data.bookID;
            this.clickCount = data.clickCount;
            this.stayTime = data.stayTime;
        }

        public void ResetCount()
        {
            this.clickCount = 0;
            this.stayTime = 0f;
        }

        /// <summary>
        /// Clear also drops the book ID, while ResetCount keeps it so further samples can
        /// accumulate for the same book.
        /// </summary>
        public void Clear()
        {
            this.bookID = string.Empty;
            ResetCount();
        }
    }

    [System.Serializable]
    public class PELRIMEXPlayDataStorage
    {
        /// <summary>
        /// PlayerPrefs key holding the whole totals dictionary as one JSON object; the other three
        /// keys name the fields of each entry.
        /// </summary>
        private readonly string PrefKey_PlayDataSave = "PrefKey_PlayDataSave";
        private readonly string Key_BookID = "bookID";
        private readonly string Key_StayTime = "stayTime";
        private readonly string Key_ClickCount = "clickCount";

        /// <summary>
        /// When a book is first added, the passed-in instance itself is stored, so later sums
        /// change that object in place.
        /// </summary>
        private Dictionary<string, PELRIMEXPlayData> _allPlayData;

        /// <summary>
        /// Only ever filled with copies, so sums here never touch the objects held in the totals.
        /// </summary>
        private Dictionary<string, PELRIMEXPlayData> _pendingPlayData;

        private static PELRIMEXPlayDataStorage _instance;

        protected PELRIMEXPlayDataStorage()
        {
            this._allPlayData = new Dictionary<string, PELRIMEXPlayData>();
            this._pendingPlayData = new Dictionary<string, PELRIMEXPlayData>();
        }

        public static PELRIMEXPlayDataStorage Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PELRIMEXPlayDataStorage();
                }

                return _instance;
            }
        }

        public void ReadDataFromPrefs()
        {
            string dictJsonDataString = PlayerPrefs.GetString(PrefKey_PlayDataSave, string.Empty);

            if (!String.IsNullOrEmpty(dictJsonDataString))
            {
                var dict = JObject.Parse(dictJsonDataString);

                // Each stored entry goes into both dictionaries, so totals left from a previous
                // run are queued for sending again.
                foreach (var kv in dict)
                {
                    PELRIMEXPlayData playData = new PELRIMEXPlayData();
                    playData.bookID = kv.Value.Value<string>(Key_BookID);
                    playData.stayTime = kv.Value.Value<float>(Key_StayTime);
                    playData.clickCount = kv.Value.Value<int>(Key_ClickCount);
                    //添加到统计数据
                    AddPlayDataToDict(ref _allPlayData, playData);
                    //添加到待发送数据
                    AddPlayDataToDict(ref _pendingPlayData, new PELRIMEXPlayData(playData));
                }
            }
        }

        private void WriteDataToPrefs()
        {
            if (_allPlayData != null)
            {
                JObject dict = new JObject();
                foreach (KeyValuePair<string, PELRIMEXPlayData> keyValue in this._allPlayData)
                {
                    JObject obj = new JObject();
                    obj.Add(Key_BookID, keyValue.Value.bookID);
                    obj.Add(Key_StayTime, keyValue.Value.stayTime);
                    obj.Add(Key_ClickCount, keyValue.Value.clickCount);

                    dict.Add(keyValue.Value.bookID, obj);
                }

                string jsonString = dict.ToString();

                PlayerPrefs.SetString(PrefKey_PlayDataSave, jsonString);
                PlayerPrefs.Save();
            }
        }

        /*
         * 获取未发送的数据
         */

        public Dictionary<string, PELRIMEXPlayData> GetPendingPlayData()
        {
            return _pendingPlayData;
        }

        public void ClearPendingPlayData()
        {
            _pendingPlayData.Clear();
        }

        public void SavePlayData(PELRIMEXPlayData playData)
        {
            //添加到待发送队列数据
            AddPlayDataToDict(ref _pendingPlayData, new PELRIMEXPlayData(playData));
            //统计数据
            AddPlayDataToDict(ref _allPlayData, playData);
            //保存统计数据到Prefs
            WriteDataToPrefs();
        }

        private void AddPlayDataToDict(ref Dictionary<string, PELRIMEXPlayData> dict, PELRIMEXPlayData playData)
        {
            // Merging example: totals of 3 clicks and 10.5 s plus a sample of 1 click and 2 s give
            // 4 clicks and 12.5 s; with no entry yet, the sample object itself is stored.
            if (dict.Keys.Contains(playData.bookID))
            {
                dict[playData.bookID].bookID = playData.bookID;
                dict[playData.bookID].stayTime += playData.stayTime;
                dict[playData.bookID].clickCount += playData.clickCount;
            }
            else
            {
                dict.Add(playData.bookID, playData);
            }
        }

        public void RemovePlayData(PELRIMEXPlayData playData)
        {
            if (_allPlayData.Count <= 0)
            {
                return;
            }

            if (_allPlayData.Keys.Contains(playData.bookID))
            {
                // Example: totals of 4 clicks and 12.5 s minus a sent 4 clicks and 12.5 s remove
                // the entry, while a sent 4 clicks and 10 s keep it with 0 clicks and 2.5 s.
                float stayTime = _allPlayData[playData.bookID].stayTime - playData.stayTime;
                int clickCount = _allPlayData[playData.bookID].clickCount - playData.clickCount;
                if (stayTime > 0 || clickCount > 0)
                {
                    _allPlayData[playData.bookID].bookID = playData.bookID;
                    // A negative difference is clamped to zero while the other field is still
                    // positive.
                    _allPlayData[playData.bookID].stayTime = Mathf.Max(stayTime, 0f);
                    _allPlayData[playData.bookID].clickCount = Mathf.Max(clickCount, 0);
                }
                else
                {
                    _allPlayData.Remove(playData.bookID);
                }

                WriteDataToPrefs();
            }
            else
            {
                Debug.LogWarning("PELRIMEXPlayDataStorage->RemovePlayData not contain this book:" + playData.bookID);
            }
        }
    }
}
