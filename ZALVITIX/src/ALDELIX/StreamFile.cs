using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ALDELIX
{
    public class StreamFile
    {
        /// <summary>
        /// Fixed root that LoadAssetBundle puts before each relative bundle path.
        /// </summary>
        private static string abPath = "file://" + Application.persistentDataPath + "/" + "ALDELIX/" + "StandaloneWindows/";
        /// <summary>
        /// Bundles keyed by relative path. Those loaded with unLoad false stay here, the others
        /// only until DelayUnload frees them, and the first entry for a path is kept.
        /// </summary>
        private static Dictionary<string, AssetBundle> abDic = new Dictionary<string, AssetBundle>();
        private static Dictionary<string, string> abLoadIng = new Dictionary<string, string>();

        public StreamFile()
        {

        }

        //获取可读写文件的绝对路径
        public static string GetRecordFileFullPath(string name)
        {
            var temp = Application.persistentDataPath + "/" + name;
            return temp;
        }

        public static string GetFileFullPath(string name)
        {
            var temp = GetFilePath(name);
            return temp;
        }

        public static string GetFilePath(string absolutePath)
        {
            string filePath = string.Empty;
            filePath = Application.persistentDataPath + "/" + absolutePath;
            bool isExits = File.Exists(filePath);
            if (!isExits)
            {
                CheckFolders(absolutePath);
                return null;
            }
            if (filePath.IndexOf("://") == -1)
            {
                filePath = "file://" + filePath;
            }
            return filePath; 
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="absolutePath"></param>
        public static void CheckFolders(string absolutePath)
        {
            // Every segment but the last, the file name, becomes a folder: "x/y/z.json" creates
            // ".../x" and then ".../x/y", while a name without a slash creates none.
            string[] folder = absolutePath.Split('/');
            string path = Application.persistentDataPath;
            for (int i = 0; i < folder.Length - 1; i++)
            {
                path += "/" + folder[i];
                CreateFolders(path);
            }
        }

        public static void CreateFolders(string folderPath)
        {
            bool isCreateFolder = Directory.Exists(folderPath);
            if (!isCreateFolder)
            {
                // A failed create is only logged, so callers go on as if it worked.
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch
                {
                    Debug.Log("创建不成功,或没有存储权限");
                }
            }
        }

        public static void ReaderFile(String file_path, MonoBehaviour mono, System.Action<string> callback)
        {
            mono.StartCoroutine(WWWReaderFile(file_path, callback));
        }
        /// <summary>
        /// The callback runs later, from the coroutine, and is called only when the request reports
        /// isDone.
        /// </summary>
        private static IEnumerator WWWReaderFile(String file_path, System.Action<string> callback)
        {
            WWW read = new WWW(file_path);
            
            string temp = "";
            yield return read;
            if (read.isDone)
            {
                temp = StringReplace(read.text);
                callback(temp);
                
            }
        }

        public static string StringReplace(string str)
        {
            // Every space is removed, including those inside JSON string values, so "a b" becomes
            // "ab".
            str = str.Replace(" ", string.Empty);
            str = str.Replace("\r", string.Empty);
            str = str.Replace("\n", string.Empty);
            str = str.Replace("\t", string.Empty);
            return str;
        }

        //读取第二季回廊数据
        public static void ReadWXFData(MonoBehaviour mono, System.Action<string> callback)
        {
            // A missing file calls back with null at once, inside this call; otherwise the
            // stripped text arrives later. The other Read methods follow the same pattern.
            string path = GetFileFullPath("wxf.json");
            if (path == null)
            {
                callback(null);
                return;
            }
            ReaderFile(path, mono,callback);
        }

        //记录第二季回廊数据
        public static void RecordWXFData(WXFJson jsonObj)
        {
            var jsonStr = JsonUtility.ToJson(jsonObj);
            var path = GetRecordFileFullPath("wxf.json");
            // The old file is deleted first, so the file holds only the newest JSON; deleting a
            // file that is not there does not throw.
            FileInfo t = new FileInfo(path);
            t.Delete();
            StreamWriter sw;
            if (!t.Exists)
            {
                sw = t.CreateText();
            }
            else
            {
                sw = t.AppendText();
            }
            sw.Write(jsonStr);
            sw.Close();
            sw.Dispose();
        }

        //读取第二季回廊存储的数据
        public static void ReadWXFMData(MonoBehaviour mono, System.Action<string> callback)
        {
            string path = GetFileFullPath("wxfm.json");
            if (path == null)
            {
                callback(null);
                return;
            }
            ReaderFile(path, mono, callback);
        }

        //记录第二季回廊存储的数据
        public static void RecordWXFMData(WXFM jsonObj)
        {
            var jsonStr = JsonUtility.ToJson(jsonObj);
            var path = GetRecordFileFullPath("wxfm.json");
            FileInfo t = new FileInfo(path);
            t.Delete();
            StreamWriter sw;
            if (!t.Exists)
            {
                sw = t.CreateText();
            }
            else
            {
                sw = t.AppendText();
            }
            sw.Write(jsonStr);
            sw.Close();
            sw.Dispose();
        }

        //读取第二季信件数据
        public static void ReadMailData(MonoBehaviour mono, System.Action<string> callback)
        {
            string path = GetFileFullPath("mail.json");
            if (path == null)
            {
                callback(null);
                return;
            }
            ReaderFile(path, mono,callback);
        }

        //记录第二季信件数据
        public static void RecordMailData(MailJson jsonObj)
        {
            var jsonStr = JsonUtility.ToJson(jsonObj);
            var path = GetRecordFileFullPath("mail.json");
            FileInfo t = new FileInfo(path);
            t.Delete();
            StreamWriter sw;
            if (!t.Exists)
            {
                sw = t.CreateText();
            }
            else
            {
                sw = t.AppendText();
            }
            sw.Write(jsonStr);
            sw.Close();
            sw.Dispose();
        }

        //读取玩家信息数据
        public static void ReadPlayerInfo(MonoBehaviour mono, System.Action<string> callback)
        {
            string path = GetFileFullPath("playerInfo.json");
            if (path == null)
            {
                callback(null);
                return;
            }
            ReaderFile(path, mono, callback);
        }

        //记录玩家信息数据
        public static void RecordPlayerInfo(PlayerInfo jsonObj)
        {
            var jsonStr = JsonUtility.ToJson(jsonObj);
            var path = GetRecordFileFullPath("playerInfo.json");
            FileInfo t = new FileInfo(path);
            t.Delete();
            StreamWriter sw;
            if (!t.Exists)
            {
                sw = t.CreateText();
            }
            else
            {
                sw = t.AppendText();
            }
            sw.Write(jsonStr);
            sw.Close();
            sw.Dispose();
        }

        //记录微信返回的数据，头像、用户名
        public static void RecordWecatInfo(string jsonStr)
        {
            // The string is written as given, with no serialization.
            var path = GetRecordFileFullPath("wechat.json");
            FileInfo t = new FileInfo(path);
            t.Delete();
            StreamWriter sw;
            if (!t.Exists)
            {
                sw = t.CreateText();
            }
            else
            {
                sw = t.AppendText();
            }
            sw.Write(jsonStr);
            sw.Close();
            sw.Dispose();
        }

        /// <summary>
        /// The WWW request reads from abPath plus rePath, and succse receives download.assetBundle
        /// as it is. With unLoad true, the bundle is kept in abDic for one second through
        /// DelayUnload, run on GameManager's coroutine host. With unLoad false it stays in abDic.
        /// </summary>
        private static IEnumerator LoadAssetBundle(string rePath, Action<AssetBundle> succse, Action fail, bool unLoad = true)
        {
            Debug.Log("rePath===" + rePath);

            var path = abPath + rePath;

            WWW download = new WWW(path);
            yield return download;

            AssetBundle bundle = download.assetBundle;

            if (download.isDone)
            {
                succse(bundle);

                if (unLoad)
                {
                    GameManager.getInstance().StartCoroutine(DelayUnload(rePath, bundle));
                }
                else
                {
                    if (!abDic.ContainsKey(rePath))
                    {
                        abDic.Add(rePath, bundle);
                    }
                }
            }
            else
            {
                Debug.LogError("isDone false");
                fail();
            }
        }

        private static IEnumerator DelayUnload(string rePath, AssetBundle bundle)
        {
            if (!abDic.ContainsKey(rePath))
            {
                abDic.Add(rePath, bundle);
            }

            // Unload(false) frees the bundle but keeps any assets already loaded from it alive.
            yield return new WaitForSeconds(1);

            bundle.Unload(false);

            if (abDic.ContainsKey(rePath))
            {
                abDic.Remove(rePath);
            }
        }
    }
}
