/*
 * Builds numbered save slots on top of Fungus's save system. Save finds the active main flowchart,
 * records its selected block and save-point command as a SavePointData in the shared save list,
 * then rebuilds the slot's folder. For ALDELIX saves it also adds the screenshot, story review,
 * chat and phone-call files to that folder. It then registers the files with TextInfoManager one
 * second apart. Slot keys look like JXBHEADER_3 and map to FungusSaves/SavePointIndex_3/ under the
 * local archive path; DeleteData and LoadAndRestoreData find files through the same mapping.
 */
namespace ALDELIX
{
    using Fungus;
    using PELRIMEX.Unity;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using UI;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public sealed class SaveManager : COMSingleton<SaveManager>
    {
        public SaveDataInfo SaveDataInfo { get; set; }

        /// <summary>
        /// Fungus save key for the shared list of save points. The upload coroutine names that
        /// list's file with this same text plus .json, so the two must change together.
        /// </summary>
        public const string DEFAULT_SAVE_DATA_KEY = "aldelix_save_data";

        /// <summary>
        /// Slot keys are this header, the split symbol and the slot index. The header must not
        /// contain the split symbol, or GetSavePointPath would read the wrong piece as the index.
        /// </summary>
        public const string SAVE_POINT_KEY_HEADER = "JXBHEADER";

        public const char SAVE_POINT_SPLIT_SYMBOL = '_';

        /// <summary>
        /// Save matches flowcharts by this name, and LoadAndRestoreData finds the GameObject by it.
        /// </summary>
        public const string MAIN_FLOWCHART_NAME = "Flowchart";

        /// <summary>
        /// Screenshots are first written to this name in the FungusSaves root; an ALDELIX Save then
        /// moves the file into the slot folder.
        /// </summary>
        private const string TEMPORARY_SCREENTSHOT_NAME = "TemporaryScreenshot.png";

        public string SavePointsPath
        {
            get
            {
                return CommonData.LocalArchiveDataPath + "FungusSaves/";
            }
        }

        /// <summary>
        /// Takes the piece after the first split symbol as the index. Example: JXBHEADER_3 gives 3
        /// and the folder FungusSaves/SavePointIndex_3/. A key with no separator or a non-numeric
        /// index throws.
        /// </summary>
        public string GetSavePointPath(string savePointKey)
        {
            string[] arrSaveData = savePointKey.Split(SAVE_POINT_SPLIT_SYMBOL);
            int savePointIndex = int.Parse(arrSaveData[1]);
            return SavePointsPath + "SavePointIndex_" + savePointIndex + "/";
        }

        /// <summary>
        /// 存储第几章
        /// </summary>
        public void Save(int chapterId, int savePointIndex, bool isALDELIX = false)
        {
            // Uses the first flowchart found that is active and named Flowchart; any others are
            // ignored.
            Flowchart[] tFlowcharts = UnityEngine.Object.FindObjectsOfType<Flowchart>();

            Flowchart flowchart = null;
            if (tFlowcharts != null)
            {
                for (int i = 0; i < tFlowcharts.Length; i++)
                {
                    if (tFlowcharts[i].IsActive() && tFlowcharts[i].GetName().Equals(MAIN_FLOWCHART_NAME))
                    {
                        flowchart = tFlowcharts[i];
                        break;
                    }
                }
            }

            if (flowchart == null)
            {
                Debug.LogError("The flowchart is null.");
                return;
            }

            // The resume point is the flowchart's selected block together with that block's
            // save-point command; if either is missing, nothing is saved.
            Block curBlock = flowchart.SelectedBlock;
            if (curBlock == null)
            {
                Debug.LogError(string.Format("Current actively selected block in the Flowchart：{0} is null.", flowchart.GetName()));
                return;
            }

            Command curCommand = curBlock.SavePointCommand;
            if (curCommand == null)
            {
                Debug.LogError(string.Format("The currently executing command is null.Flowchart：{0} Block：{1}", flowchart.GetName(), curBlock.BlockName));
                return;
            }

            string tSavePointKey = SAVE_POINT_KEY_HEADER + SAVE_POINT_SPLIT_SYMBOL + savePointIndex;

            string time;
            // The description is UTC shifted by eight hours. Example: 16:30 UTC is stored as 00:30
            // of the next day, formatted as year.month.day hours:minutes:seconds.
            DateTime utcNow = DateTime.UtcNow;
            DateTime localFromUtc = utcNow.AddHours(8);
            time = localFromUtc.ToString("yyyy.MM.dd HH:mm:ss");

            string chapterName = string.Empty;
            // Chapter titles are only looked up for ALDELIX saves; other saves keep an empty name.
            if (isALDELIX) {
                chapterName = COMSingleton<PlayerInfoController>.Instance.GetChapterById(chapterId).title;
            }

            // BlockId and CommandIndex locate where play resumes. SceneName records the scene that
            // was active when saving.
            SavePointData data = new SavePointData 
            {
                SavePointKey = tSavePointKey,
                SavePointName = chapterName,
                SavePointDescription = time,
                SceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
                BlockId = curBlock.ItemId,
                CommandIndex = curCommand.CommandIndex,
                ChapterId = chapterId,
                SavePointIndex = savePointIndex
            };

            // 先获取部分数据，以防数据覆盖的问题的发生
            LoadAllSavePoints();

            // The point is added to the list just reloaded from disk; reusing an index that is
            // already saved is left to the Fungus manager.
            var saveManager = FungusManager.Instance.SaveManager;
            saveManager.AddSavePoint(data);

            if (saveManager.NumSavePoints > 0)
            {
                saveManager.Save(DEFAULT_SAVE_DATA_KEY);

                // The slot folder is deleted recursively and recreated, so files from an earlier
                // save at this index, such as an old screenshot or review, do not survive.
                FileInfo file = new FileInfo(GetSavePointPath(tSavePointKey));
                if (file.Directory.Exists)
                {
                    file.Directory.Delete(true);
                }
                file.Directory.Create();

                // The flowchart state is captured into SaveDataInfo first, because SaveData writes
                // nothing when it is null.
                SaveDataInfo = SaveDataInfo.Create(flowchart);
                SaveData(tSavePointKey);
                // These writes must follow the folder rebuild above. The screenshot move would
                // otherwise hit an existing file, and the other files would be deleted with the
                // folder.
                if (isALDELIX) {
                    RenameScreenshotFile(tSavePointKey);

                    StoryReviewManager.Instance.Save(tSavePointKey);

                    string path = GetSavePointPath(tSavePointKey) + tSavePointKey + "_Wechat.json";
                    WechatManager.Instance.RecordData(path);

                    path = GetSavePointPath(tSavePointKey) + tSavePointKey + "_Phonecall.json";
                    PhoneCallDataManager.Instance.RecordData(path);
                }
                // The coroutine runs on GameManager's object rather than this one.
                GameManager.getInstance().StartCoroutine(UploadSavePointFiles(tSavePointKey, isALDELIX));
            }
        }

        /// <summary>
        /// Queues each file one second apart, shared save list first, then the slot files. Files
        /// that are absent are skipped, so non-ALDELIX saves queue only two.
        /// </summary>
        IEnumerator UploadSavePointFiles(string savePointKey, bool isALDELIX)
        {
            string path = SavePointsPath;
            string relativePath = "FungusSaves/";
            string fileName;
            // Each step waits one second before registering a file, so a full ALDELIX save takes
            // about six seconds to queue.
            yield return new WaitForSeconds(1.0f);
            fileName = "aldelix_save_data.json";
            UploadSavePointFile(fileName, path, relativePath);

            // Switches from the FungusSaves root to the slot folder. The relative path gets the
            // same SavePointIndex_ folder name, so each registered name and folder match the file
            // on disk.
            path = GetSavePointPath(savePointKey);
            string[] arrSaveData = savePointKey.Split(SAVE_POINT_SPLIT_SYMBOL);
            int savePointIndex = int.Parse(arrSaveData[1]);
            relativePath += "SavePointIndex_" + savePointIndex + "/";
            yield return new WaitForSeconds(1.0f);
            fileName = savePointKey + "_SceneData.json";
            UploadSavePointFile(fileName, path, relativePath);

            if (isALDELIX) {
                yield return new WaitForSeconds(1.0f);
                fileName = savePointKey + ".png";
                UploadSavePointFile(fileName, path, relativePath);

                yield return new WaitForSeconds(1.0f);
                fileName = savePointKey + "_Review.json";
                UploadSavePointFile(fileName, path, relativePath);

                yield return new WaitForSeconds(1.0f);
                fileName = savePointKey + "_Wechat.json";
                UploadSavePointFile(fileName, path, relativePath);

                yield return new WaitForSeconds(1.0f);
                fileName = savePointKey + "_Phonecall.json";
                UploadSavePointFile(fileName, path, relativePath);
            }
        }

        /// <summary>
        /// Registers the file with TextInfoManager only if it exists on disk. A slot with no review
        /// entries therefore queues no review file.
        /// </summary>
        private void UploadSavePointFile(string fileName, string path, string relativePath) {
            string filePath = path + fileName;
            if (File.Exists(filePath))
                TextInfoManager.getInstance().AddTextInfo(fileName, relativePath);
        }

        private void SaveData(string savePointKey)
        {
            // Save sets SaveDataInfo from the saved flowchart; without it the slot gets no scene
            // data file.
            if (SaveDataInfo == null)
            {
                Debug.LogError("The SaveDataInfo is null.");
                return;
            }

            // save game data
            string content = JsonUtility.ToJson(SaveDataInfo, true);
            // Pretty-printed JsonUtility output of SaveDataInfo. The folder is created again in
            // case SaveData runs without Save having built it.
            if (!string.IsNullOrEmpty(content))
            {
                string path = SaveManager.Instance.GetSavePointPath(savePointKey) + savePointKey + "_SceneData.json";
                FileInfo file = new FileInfo(path);
                file.Directory.Create();
                File.WriteAllText(path, content);
            }
        }

        /// <summary>
        /// Moves the temporary capture into the slot as its key plus .png. File.Move throws if the
        /// target exists, which Save avoids by recreating the folder first. Without a capture,
        /// nothing happens.
        /// </summary>
        private void RenameScreenshotFile(string savePointKey)
        {
            string originTempScreenshotPath = SavePointsPath + TEMPORARY_SCREENTSHOT_NAME;
            string newScreenshotPath = GetSavePointPath(savePointKey) + savePointKey + ".png";
            if (File.Exists(originTempScreenshotPath))
            {
                File.Move(originTempScreenshotPath, newScreenshotPath);
            }
        }

        /// <summary>
        /// Removes a leftover temporary capture, for example when a screenshot was taken but never
        /// saved to a slot.
        /// </summary>
        public void DeleteTemporaryScreenshot()
        {
            string originTempScreenshotPath = SavePointsPath + TEMPORARY_SCREENTSHOT_NAME;
            if (File.Exists(originTempScreenshotPath))
            {
                File.Delete(originTempScreenshotPath);
            }
        }

        /// <summary>
        /// With no path, the capture goes to the temporary file, and the FungusSaves folder is
        /// created so the write can succeed.
        /// </summary>
        public void CaptureScreen(string path = null)
        {
            // 这里目前为了方便先使用临时保存的方式，而不是保存到具体的位置
            if (string.IsNullOrEmpty(path))
            {
                path = SavePointsPath + TEMPORARY_SCREENTSHOT_NAME;
                Directory.CreateDirectory(SavePointsPath);
            }

            // The capture is 320 pixels wide and keeps the screen's aspect ratio in integer
            // arithmetic. Example: a 1920 by 1080 screen gives 320 times 1080 divided by 1920,
            // which is 180.
            StartCoroutine(TakePicture(320, 320*Screen.height/Screen.width, path));
        }

        /// <summary>
        /// Waits for the end of the frame so the frame is fully rendered. It then creates the
        /// print-screen camera from Resources and lets its PrintScreen component write the image.
        /// If the prefab is missing, nothing is captured.
        /// </summary>
        IEnumerator TakePicture(int width, int height, string savePath)
        {
            yield return new WaitForEndOfFrame();

            GameObject prefab;
            prefab = Resources.Load<GameObject>("PrintScreen/PrintScreenCamera");

            if (prefab != null)
            {
                GameObject go = UnityEngine.Object.Instantiate<GameObject>(prefab);
                go.name = "PrintScreenCamera";

                PELRIMEX.PrintScreen printScreen = go.GetComponent<PELRIMEX.PrintScreen>();
                printScreen.PrintTexture(width, height, savePath);
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Deletes only the slot's scene data file; the slot folder, its other files and the Fungus
        /// save list are left as they are.
        /// </summary>
        public void DeleteData(string savePointKey)
        {
            string path = SaveManager.Instance.GetSavePointPath(savePointKey) + savePointKey + "_SceneData.json";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Reads the slot's scene data and applies it to the flowchart on the GameObject named
        /// Flowchart. A missing or empty file leaves the flowchart unchanged.
        /// </summary>
        public void LoadAndRestoreData(string savePointKey)
        {
            string path = SaveManager.Instance.GetSavePointPath(savePointKey) + savePointKey + "_SceneData.json";
            if (File.Exists(path))
            {
                string content = string.Empty;

                content = System.IO.File.ReadAllText(path);

                if (!string.IsNullOrEmpty(content))
                {
                    Flowchart flowchart = GameObject.Find(MAIN_FLOWCHART_NAME).GetComponent<Flowchart>();

                    SaveDataInfo saveDataInfo = JsonUtility.FromJson<SaveDataInfo>(content);
                    saveDataInfo.Restore(flowchart);
                }
            }
        }

        public void LoadSavePoint(int savePointIndex, bool isALDELIX = false)
        {
            Fungus.SaveManager data = FungusManager.Instance.SaveManager;
            // The isALDELIX flag is passed through to the Fungus manager's Load, whose join puts
            // back what Save wrote beside the slot once its scene is up.
            data.Load(DEFAULT_SAVE_DATA_KEY, savePointIndex, isALDELIX);
        }

        /// <summary>
        /// Returns the save points decoded from the shared list under the default key, as the
        /// Fungus manager reads them.
        /// </summary>
        public List<SavePointData> DecodeAllSavePoints()
        {
            return FungusManager.Instance.SaveManager.DecodeAllSavePoints(DEFAULT_SAVE_DATA_KEY);
        }

        /// <summary>
        /// Loads the shared list into the Fungus manager; Save calls this before adding a point.
        /// </summary>
        public void LoadAllSavePoints()
        {
            FungusManager.Instance.SaveManager.ReadAllSavePoints(DEFAULT_SAVE_DATA_KEY);
        }
    }
}
