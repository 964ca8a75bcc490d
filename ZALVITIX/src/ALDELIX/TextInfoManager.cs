/*
 * Keeps a JSON manifest, textInfo.json, that maps file names to TextInfo records (name, folder,
 * byte size, MD5 text), and uses it to sync local archive files with remote storage through
 * GameManager. Init builds the paths and starts a download of the manifest. When that request
 * finishes, CheckTextMD5 reads the manifest from disk, hashes each listed local file and requests
 * a download of every file that is missing or has a different hash. isLoadData is set true when
 * the manifest download starts and cleared when no file needs fetching or when that follow-up
 * download reports back. When another manager saves a file, AddTextInfo rehashes it, uploads it if
 * it changed, and then rewrites and uploads the manifest.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using ALDELIX;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;

namespace ALDELIX
{
    public class TextInfoManager : COMSingleton<TextInfoManager>
    {

        static private TextInfoManager instance;

        /// <summary>
        /// Keyed by the bare file name without its folder; the folder is kept inside the value as
        /// savePath.
        /// </summary>
        private Dictionary<string, TextInfo> jsonObj = new Dictionary<string, TextInfo>();
        private string _jsonFilePath;
        private string _textName;
        private string _savePath;
        private bool isLoadData = false;
        /// <summary>
        /// Number of distinct save folders found to hold stale files in the last CheckTextMD5; zero
        /// means there is nothing to download.
        /// </summary>
        private int needKey = 0;
        public TextInfoManager() { }

        public static TextInfoManager getInstance()
        {
            return Instance;
        }

        public override void Init()
        {
            base.Init();
            _textName = "textInfo.json";
            _savePath = CommonData.LocalArchiveDataPath;
            // _savePath is the archive root, and DownLoadTextInfo requests _textName under that
            // same key, so the requested file and the path CheckTextMD5 reads share one root and
            // name.
            _jsonFilePath = _savePath + _textName;
            StreamFile.CheckFolders(CommonData.GetBookId() + "/" + CommonData.GetUserId() + "/textInfo.json");
            // Starting the download here sets isLoadData to true as soon as the singleton
            // initialises.
            DownLoadTextInfo();
        }

        public bool IsLoadData { get => isLoadData; set => isLoadData = value; }

        /// <summary>
        /// Loads the manifest from disk only, with no hashing or download; an absent or empty file
        /// leaves the current dictionary as it is.
        /// </summary>
        private void ReadData()
        {
            if (jsonObj == null)
            {
                //初始化数据
                jsonObj = new Dictionary<string, TextInfo>();
            }
            if (File.Exists(_jsonFilePath))
            {
                string str = File.ReadAllText(_jsonFilePath);
                //如果str不为空
                if (!string.IsNullOrEmpty(str))
                {
                    jsonObj = FullSerializerAPI.Deserialize(typeof(Dictionary<string, TextInfo>), str) as Dictionary<string, TextInfo>;
                }
            }
        }


        /// <summary>
        /// Builds a TextInfo for archive root + savePath + name: size is the stream length in bytes
        /// and md5 is BitConverter.ToString of the hash, i.e. upper-case hex pairs joined by
        /// hyphens ("0F-A3-..."). FileMode.Open throws if the file does not exist.
        /// FileShare.ReadWrite lets it hash a file that another stream still holds open.
        /// </summary>
        private TextInfo SetTextMD5(string name, string savePath)
        {
            TextInfo textInfo = new TextInfo();
            textInfo.name = name;
            textInfo.savePath = savePath;

            string path = CommonData.LocalArchiveDataPath + savePath + name;
            FileStream get_file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            if (get_file != null)
            { 
                textInfo.size = get_file.Length;

                MD5CryptoServiceProvider get_md5 = new MD5CryptoServiceProvider();
                byte[] hash_byte = get_md5.ComputeHash(get_file);
                string resule = System.BitConverter.ToString(hash_byte);
                get_file.Close();
                textInfo.md5 = resule;
            };
            return textInfo;
        }
        /// <summary>
        /// Here name is already savePath + file name, as built by CheckTextMD5, and is joined onto
        /// the archive root. It returns false both when the file is missing and when the hash text
        /// differs, so either case marks the file for download. The comparison is plain string
        /// equality on the hyphenated form, so the stored md5 must have come from SetTextMD5.
        /// </summary>
        private bool GetTextMD5(string name,string md5)
        {
            
            string path = CommonData.LocalArchiveDataPath + name;

            Debug.Log("GetTextMD5 path="+path);
            if (!File.Exists(path))
            {
                return false;
            }
            FileStream get_file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            if (get_file != null)
            {
                MD5CryptoServiceProvider get_md5 = new MD5CryptoServiceProvider();
                byte[] hash_byte = get_md5.ComputeHash(get_file);
                string resule = System.BitConverter.ToString(hash_byte);
                get_file.Close();
                if (resule == md5)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            };
            return false;

        }

        /// <summary>
        /// A new name is always hashed, added, uploaded and saved to the manifest. A known name is
        /// re-uploaded only when its hash changed, so saving unchanged content costs one hash and
        /// no network call. For example, WXFManager.RecordData calls AddTextInfo("wxf.json", "")
        /// after writing that file.
        /// </summary>
        public void AddTextInfo(string name, string savePath)
        {
            string path = CommonData.LocalArchiveDataPath + savePath + name;
            
            if (jsonObj.ContainsKey(name))
            {
                TextInfo textInfo = SetTextMD5(name,savePath);
                TextInfo tmpTextInfo = jsonObj[name];
                if (textInfo.md5 != tmpTextInfo.md5)
                {
                    //如果不一样就更新
                    jsonObj[name] = textInfo;
                    // The changed file is uploaded first; RecordData then writes the manifest and
                    // uploads it as well.
                    UploadFiles(path);
                    RecordData();
                }
            }
            else
            {
                TextInfo textInfo = SetTextMD5(name, savePath);
                jsonObj.Add(name, textInfo);
                UploadFiles(path);
                RecordData();
            }
        }

        public void UploadFiles(string path)
        {
            List<string> paths = new List<string>();
            paths.Add(path);
            UploadFiles(paths);
        }

        public void UploadFiles(List<string> list)
        {
            // Null callbacks: the caller gets no notice of the upload result.
            GameManager.getInstance().UploadFiles(list, null, null);
        }
        /// <summary>
        /// Serialises the given dictionary, or the live jsonObj when none is passed. Passing
        /// another dictionary writes it to disk without replacing jsonObj. The manifest is uploaded
        /// after every write.
        /// </summary>
        public void RecordData(Dictionary<string, TextInfo> dic = null)
        {
            if (dic == null)
            {
                dic = jsonObj;   
            }
            string str = FullSerializerAPI.Serialize(typeof(Dictionary<string, TextInfo>), dic, false, true);
            File.WriteAllText(_jsonFilePath, str);
            List<string> list = new List<string>();
            list.Add(_jsonFilePath);
            GameManager.getInstance().UploadFiles(list, null, null);
            
        }
        /// <summary>
        /// The same CheckTextMD5 is passed for both callbacks, so the local check runs whichever
        /// way the download ends.
        /// </summary>
        private void DownLoadTextInfo()
        {
            isLoadData = true;
            List<string> list = new List<string>();
            list.Add(_textName);
            Dictionary<string, List<string>> texts = new Dictionary<string, List<string>>();
            texts.Add(_savePath, list);
            GameManager.getInstance().DownloadFiles(texts, CheckTextMD5, CheckTextMD5);
        }

        /// <summary>
        /// dataStr is ignored; the method reads the copy on disk and replaces jsonObj with it,
        /// which discards any entries held only in memory.
        /// </summary>
        public void CheckTextMD5(string dataStr = null)
        {
            Debug.Log("CheckTextMD5==========" + _jsonFilePath);
            if (File.Exists(_jsonFilePath))
            {
                string str = File.ReadAllText(_jsonFilePath);
                Debug.Log("jsonStr==========" + str);
                //如果str不为空
                if (!string.IsNullOrEmpty(str))
                {
                    Debug.Log("IsNullOrEmpty");
                    jsonObj = FullSerializerAPI.Deserialize(typeof(Dictionary<string, TextInfo>), str) as Dictionary<string, TextInfo>;
                    Debug.Log("jsonObj count ==" + jsonObj.Count);
                    // Stale files are grouped by folder. For example, if a.json and b.json under
                    // "" both fail the hash check, needLoad[""] becomes [a.json, b.json] and
                    // needKey becomes 1.
                    Dictionary<string, List<string>> needLoad = new Dictionary<string, List<string>>();
                    foreach (KeyValuePair<string, TextInfo> dic in jsonObj)
                    {
                        string path = dic.Value.savePath+dic.Value.name;
                        if (GetTextMD5(path, dic.Value.md5) == false)
                        {
                            Debug.Log("555555555==========");
                            if (needLoad.ContainsKey(dic.Value.savePath))
                            {
                                needLoad[dic.Value.savePath].Add(dic.Value.name);
                            }
                            else
                            {
                                List<string> itemls = new List<string>();
                                itemls.Add(dic.Value.name);
                                needLoad.Add(dic.Value.savePath, itemls);
                            }
                        }
                    }
                    Debug.Log("needLoad====" + needLoad.Count);
                    Dictionary<string, List<string>>.Enumerator enumeratorV = needLoad.GetEnumerator();
                    List<string> delKey = new List<string>();
                    needKey = needLoad.Count;
                    Dictionary<string, List<string>> xNeedLoad = new Dictionary<string, List<string>>();
                    while (enumeratorV.MoveNext())
                    {
                        string tKey = enumeratorV.Current.Key;
                        // Folder keys get the archive root prepended, matching DownLoadTextInfo,
                        // whose key _savePath is already that root.
                        tKey = CommonData.LocalArchiveDataPath + tKey;
                        List <string> tValue = new List<string>(enumeratorV.Current.Value);
                        xNeedLoad.Add(tKey, tValue);
                        delKey.Add(enumeratorV.Current.Key);
                    }
                    // Nothing is stale, so the flag is cleared without any network call.
                    if (needKey <= 0)
                    {
                       
                        isLoadData = false;
                        return;
                    }
                    DownLoadFile(xNeedLoad);
                }
                else
                {
                    // An empty manifest is treated as no tracked files.
                    jsonObj = new Dictionary<string, TextInfo>();
                    isLoadData = false;
                }
            }
            else
            {
                jsonObj = new Dictionary<string, TextInfo>();
                isLoadData = false;
            }
        }
        /// <summary>
        /// Polls once per end of frame while needKey is positive and clears isLoadData once it
        /// reaches zero; it never changes needKey itself.
        /// </summary>
        IEnumerator LoadSceneDelay()
        {
            if (needKey <= 0)
            {
                isLoadData = false;
                yield break;
            }
            while (needKey > 0)
            {
                yield return new WaitForEndOfFrame();
                if (needKey <= 0)
                {
                    isLoadData = false;
                    yield break;
                }
            }
        }
        /// <summary>
        /// Both outcomes clear isLoadData; the downloaded files are not rehashed afterwards.
        /// </summary>
        void DownLoadFile(Dictionary<string, List<string>> texts)
        {
            GameManager.getInstance().DownloadFiles(texts, (str) =>
            {
                Debug.Log("download jsonStr ===" + str);
                isLoadData = false;
            }, (str) =>
            {
                Debug.Log("download jsonStr  false===" + str);
                isLoadData = false;
            });
        }

        IEnumerator DownFile()
        {
            string path = "file://" + _jsonFilePath;
            WWW read = new WWW(path);
            yield return read;
            if (read.error != null)
            {
                Debug.Log("DownFile  error===" + read.error);
            }
            if (read.isDone)
            {
                Debug.Log("DownFile text===" + read.text);
            }

        }
        /// <summary>
        /// Same as DownFile but passes the bare path with no URL scheme.
        /// </summary>
        IEnumerator DownNoFile()
        {
            string path = _jsonFilePath;
            WWW read = new WWW(path);
            yield return read;
            if (read.error != null)
            {
                Debug.Log("DownNoFile  error===" + read.error);
            }
            if (read.isDone)
            {
                Debug.Log("DownNoFile text===" + read.text);
            }
        }
    }

}
