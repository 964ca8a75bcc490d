/*
 * Loads every png and jpg file in a folder under the asset bundle root as textures into a static
 * list that GetPictures returns. GetAllFiles gathers the file names into the static table ht.
 * LoadWWWAllPicture clears the list and the table, sorts the names and fetches each file in turn
 * through GetPicture. GetPictures gives null until LoadWWWAllPicture has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ALDELIX
{
    public class StreamAssetsFile
    {
        private static Hashtable ht = new Hashtable();
        private static List<Texture2D> texture2Ds;

        public StreamAssetsFile()
        {

        }

        public static List<Texture2D> GetPictures()
        {
            return texture2Ds;
        }

        public static void GetAllFiles(DirectoryInfo dir, string folderPath)
        {
            FileInfo[] allFile = dir.GetFiles();
            foreach (FileInfo fi in allFile)
            {
                var addtoName = fi.Name;
                // The extension test compares the last three characters without case, so "A.PNG"
                // counts.
                if ((addtoName.Substring(addtoName.Length - 3).ToLower() == "png") || (addtoName.Substring(addtoName.Length - 3).ToLower() == "jpg"))
                {
                    if (ht.Contains(addtoName))
                    {
                        ht[addtoName] = addtoName;
                    }
                    else
                    {
                        addtoName = addtoName.Replace(@"\", "/");
                        ht.Add(addtoName, addtoName);
                    }
                }
            }
        }

        /// <summary>
        /// Loads every png and jpg of the folder under the local (file://) asset bundle root into
        /// the picture list, in name order, then calls done. A missing folder gives an empty list.
        /// </summary>
        public static IEnumerator LoadWWWAllPicture(string folder, Action done)
        {
            texture2Ds = new List<Texture2D>();
            ht.Clear();
            string root = Singleton<AssetBundleTool>.Instance.GetABPath;
            DirectoryInfo dir = new DirectoryInfo((root.StartsWith("file://") ? root.Substring(7) : root) + folder);
            if (dir.Exists)
            {
                GetAllFiles(dir, folder);
            }
            List<string> names = new List<string>();
            foreach (DictionaryEntry entry in ht)
            {
                names.Add((string)entry.Key);
            }
            // Ordinal order puts "b10.png" before "b2.png". Each yield waits for one load, so the
            // list follows this order, less any file that fails.
            names.Sort(StringComparer.Ordinal);
            foreach (string name in names)
            {
                yield return GetPicture(folder, name, texture2Ds.Add);
            }
            done();
        }

        public static IEnumerator GetPicture(string folder, string pictureName, Action<Texture2D> action)
        {
            string spritesPath = Singleton<AssetBundleTool>.Instance.GetABPath + folder + pictureName;
            WWW www = new WWW(spritesPath);
            yield return www;
            if (www != null && string.IsNullOrEmpty(www.error))
            {
                Texture2D texture = www.texture;
                // The texture name is the text before the first dot: "bg.day.png" gives "bg".
                texture.name = pictureName.Split('.')[0];
                action(texture);
            }
            if (www.isDone)
            {
                www.Dispose();
            }
        }
    }
}
