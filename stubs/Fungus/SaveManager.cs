// Stand-in for the Fungus storytelling library, this project's fork (outside code): save points,
// kept as a JSON list in <SavesFolder>/<key>.json, and loading one (the flowchart goes on at the
// saved block and command).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fungus
{
    [Serializable]
    public class SavePointData
    {
        public string SavePointKey { get; set; }
        public string SavePointName { get; set; }
        public string SavePointDescription { get; set; }
        public string SceneName { get; set; }
        public int BlockId { get; set; }
        public int CommandIndex { get; set; }
        public int ChapterId { get; set; }
        public int SavePointIndex { get; set; }
    }

    public class SaveManager : MonoBehaviour
    {
        /// <summary>Folder of the save files. The fork keeps them beside the player's data; the
        /// host points this at it (for ALDELIX: CommonData.LocalArchiveDataPath + "FungusSaves/").</summary>
        public static Func<string> SavesFolder;

        /// <summary>The fork's join for the game's own saves (Load with isALDELIX): loads the save
        /// point's scene the game's way, then calls the given resume (unset: as any other save).</summary>
        public static Action<SavePointData, Action> GameSceneLoader;

        private List<SavePointData> savePoints = new List<SavePointData>();

        public int NumSavePoints { get { return savePoints.Count; } }

        /// <summary>Adds the point, replacing one with the same key.</summary>
        public void AddSavePoint(SavePointData savePointData)
        {
            int index = savePoints.FindIndex(p => p.SavePointKey == savePointData.SavePointKey);
            if (index >= 0)
            {
                savePoints[index] = savePointData;
            }
            else
            {
                savePoints.Add(savePointData);
            }
        }

        /// <summary>Writes all save points held to the key's file.</summary>
        public void Save(string saveDataKey)
        {
            string path = GetFilePath(saveDataKey);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(savePoints, Formatting.Indented));
        }

        /// <summary>Holds the save points of the key's file (none if there is no file).</summary>
        public void ReadAllSavePoints(string saveDataKey)
        {
            savePoints = DecodeAllSavePoints(saveDataKey);
        }

        /// <summary>The save points in the key's file (empty if there is no file).</summary>
        public List<SavePointData> DecodeAllSavePoints(string saveDataKey)
        {
            string path = GetFilePath(saveDataKey);
            if (!File.Exists(path))
            {
                return new List<SavePointData>();
            }
            return JsonConvert.DeserializeObject<List<SavePointData>>(File.ReadAllText(path)) ?? new List<SavePointData>();
        }

        /// <summary>Loads the save point with that index: its scene if another is active, then the
        /// flowchart holding the saved block goes on at the saved command.</summary>
        public void Load(string saveDataKey, int savePointIndex, bool isALDELIX)
        {
            ReadAllSavePoints(saveDataKey);
            SavePointData data = savePoints.Find(p => p.SavePointIndex == savePointIndex);
            if (data == null)
            {
                Debug.LogError("No save point " + savePointIndex + " in " + saveDataKey);
                return;
            }
            if (isALDELIX && GameSceneLoader != null)
            {
                GameSceneLoader(data, delegate { Resume(data); });
                return;
            }
            if (string.IsNullOrEmpty(data.SceneName) || data.SceneName == SceneManager.GetActiveScene().name)
            {
                Resume(data);
                return;
            }
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = null;
            onLoaded = delegate (Scene scene, LoadSceneMode mode)
            {
                SceneManager.sceneLoaded -= onLoaded;
                Resume(data);
            };
            SceneManager.sceneLoaded += onLoaded;
            SceneManager.LoadScene(data.SceneName);
        }

        private static void Resume(SavePointData data)
        {
            foreach (Flowchart flowchart in FindObjectsOfType<Flowchart>())
            {
                Block block = flowchart.FindBlock(data.BlockId);
                if (block != null)
                {
                    flowchart.StopAllBlocks();
                    flowchart.ExecuteBlock(block, data.CommandIndex);
                    return;
                }
            }
            Debug.LogError("No flowchart holds the saved block " + data.BlockId);
        }

        private static string GetFilePath(string saveDataKey)
        {
            if (SavesFolder == null)
            {
                throw new InvalidOperationException("Fungus.SaveManager.SavesFolder is not set");
            }
            return Path.Combine(SavesFolder(), saveDataKey + ".json");
        }
    }
}
