/*
 * Keeps the player's saved state. Coins and diamonds live in PlayerPrefs. Volumes, chapter
 * progress, skins, a popup counter and script variables live in one PlayerInfo object that is
 * saved as JSON. Init must run first: it builds the file path and calls ReadData, which loads the
 * file or builds a default PlayerInfo. Every member other than the coin and diamond ones reads or
 * writes that object. ChapterEnd, AddMenuPay (for a new key) and AddEvaluateView write the file at
 * once through RecordPlayerInfo, while setters such as SetMusicVolume or SaveVariable change
 * memory only.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ALDELIX
{
    /// <summary>
    /// 存储玩家数据
    /// </summary>
	public class PlayerInfoController : COMSingleton<PlayerInfoController>
    {
		/// <summary>
		/// Null until ReadData runs; ReadData only fills it while it is null, so a second call does
		/// not reload the file.
		/// </summary>
		private PlayerInfo playerInfo;

		/// <summary>
		/// Full path of the JSON file, set by Init and used by both ReadData and RecordPlayerInfo.
		/// </summary>
		private string _jsonFilePath = null;

        /// <summary>
        /// 文件名
        /// </summary>
		private string _textName;
        /// <summary>
        /// 存储路径
        /// </summary>
        private string _savePath;

		/// <summary>
		/// 读取玩家当前拥有的金币数
		/// </summary>
		public int GetCoin()
		{
			// PlayerPrefs.GetInt returns 0 when the "coin" key has never been set, so a new player
			// starts with zero coins.
			return PlayerPrefs.GetInt("coin");
		}

		/// <summary>
		/// 设置金币数
		/// </summary>
		public void SetCoin(int value)
		{
			PlayerPrefs.SetInt("coin", value);
		}

		/// <summary>
		/// 扣除玩家一定数量的金币
		/// </summary>
		/// <param name="value">扣除的数量</param>
		public void CutCoin(int value)
		{
			// Reads, changes and writes back through PlayerPrefs; with 50 coins, CutCoin(20)
			// stores 30.
			int coin = GetCoin();
			coin -= value;
			SetCoin(coin);
		}

		/// <summary>
		/// 增加玩家一定数量的金币
		/// </summary>
		/// <param name="value">增加的数量</param>
		public void AddCoin(int value)
		{
			// Same read-change-write as CutCoin with the sign reversed; these values are kept in
			// PlayerPrefs, not in the JSON file that RecordPlayerInfo writes.
			int coin = GetCoin();
			coin += value;
			SetCoin(coin);
		}

		/// <summary>
        /// 读取玩家当前拥有的钻石数
		/// </summary>
		public int GetDiamond()
		{
			// Diamonds use the "diamond" PlayerPrefs key and read as 0 until first set, just like
			// coins.
			return PlayerPrefs.GetInt("diamond");
		}

		/// <summary>
		/// 设置钻石数
		/// </summary>
		public void SetDiamond(int value)
		{
			PlayerPrefs.SetInt("diamond", value);
		}

		/// <summary>
		/// 扣除玩家一定数量的钻石
		/// </summary>
		/// <param name="value"> 扣除的数量</param>
		public void CutDiamond(int value)
		{
			int diamond = GetDiamond();
			diamond -= value;
			SetDiamond(diamond);

		}

		/// <summary>
		/// 增加玩家一定数量的钻石
		/// </summary>
		/// <param name="value">增加的数量</param>
		public void AddDiamond(int value)
		{
			int diamond = GetDiamond();
			diamond += value;
			SetDiamond(diamond);
		}

		/// <summary>
		/// 获取Music音量
		/// </summary>
		public float GetMusicVolume() { return playerInfo.musicVolume; }

		/// <summary>
		/// 设置Music音量
		/// </summary>
		public void SetMusicVolume(float value)
		{
			// The new value is stored in playerInfo and applied to the music player at once, but
			// reaches disk only on a later RecordPlayerInfo.
			playerInfo.musicVolume = value;
			AudioSourceController.Instance.SetMusicVolume(value);
		}
		/// <summary>
		/// 获取Sound音量
		/// </summary>
		public float GetSoundVolume() { return playerInfo.soundVolume; }
		/// <summary>
		/// 设置Sound音量
		/// </summary>
		public void SetSoundVolume(float value)
		{
			// Pushed to AudioSourceController.SetAudioVolume; like the music volume, it is saved
			// only by a later RecordPlayerInfo.
			playerInfo.soundVolume = value;
			AudioSourceController.Instance.SetAudioVolume(value);
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public override void Init()
		{
			base.Init();

			// With an empty save path, the file path is CommonData.LocalArchiveDataPath directly
			// followed by "playerInfo.json". It must be set before ReadData, which tests that
			// path.
			_textName = "playerInfo.json";
            _savePath = string.Empty;
            _jsonFilePath = CommonData.LocalArchiveDataPath + _savePath + _textName;

            //查找指定文件夹，不存在则创建
			StreamFile.CheckFolders(CommonData.GetBookId() + "/" + CommonData.GetUserId() + "/" + _textName);
			//读取
			ReadData();
		}

		/// <summary>
		/// 读取记录的玩家信息
		/// </summary>
		public void ReadData()
		{
			// Loads once: when playerInfo already exists this does nothing.
			if (playerInfo == null)
			{
                Debug.Log("PlayerInfoController ReadData playerInfo==null");
                // A missing file and an empty file both lead to the same default: a new PlayerInfo
                // whose progress starts at chapter id 1, with the chapter list taken from
                // ChaptersList.listChapters.
                if (File.Exists(_jsonFilePath))
                {
                    Debug.Log("PlayerInfoController _jsonFilePath===="+_jsonFilePath);
                    string jsonData = File.ReadAllText(_jsonFilePath);
                    if (!string.IsNullOrEmpty(jsonData))
                    {
                        // The file text goes to FullSerializerAPI as it is; the result is cast
                        // with as, so a result that is not a PlayerInfo leaves playerInfo null.
                        playerInfo = FullSerializerAPI.Deserialize(typeof(PlayerInfo), jsonData) as PlayerInfo;
                        Debug.Log("playerInfo=========="+StringEncryption.DecryptDES(jsonData, ""));
                    }
                    else
                    {
                        playerInfo = new PlayerInfo();
                        PlayerChapter playerChapter = new PlayerChapter();
                        playerChapter.chapterId = 1;
                        playerChapter.chapters = ChaptersList.listChapters;
                        playerInfo.playerChapter = playerChapter;
                    }
                }
                else
                {
                    playerInfo = new PlayerInfo();
                    PlayerChapter playerChapter = new PlayerChapter();
                    playerChapter.chapterId = 1;
                    playerChapter.chapters = ChaptersList.listChapters;
                    playerInfo.playerChapter = playerChapter;
                }
            }
		}

		/// <summary>
		/// 保存玩家信息
		/// </summary>
		public void RecordPlayerInfo(PlayerInfo info = null)
		{
            // Passing null saves the in-memory playerInfo; passing another object writes that
            // object instead, without replacing playerInfo.
            if (info == null)
            {
                info = playerInfo;
            }
			string jsonData = FullSerializerAPI.Serialize(typeof(PlayerInfo), info, false, true);
			// WriteAllText replaces the whole file each time; the file name and save path are then
			// registered with TextInfoManager.
			File.WriteAllText(_jsonFilePath, jsonData);
			TextInfoManager.getInstance().AddTextInfo(_textName, _savePath);
		}

		/// <summary>
		/// 获取玩家数据
		/// </summary>
		public PlayerInfo GetPlayerInfo() { return playerInfo; }

		/// <summary>
		/// 获取剧本列表
		/// </summary>
		public List<Chapter> GetChapters()
		{
			return playerInfo.playerChapter.chapters;
		}

		/// <summary>
		/// 进入下一章节
		/// </summary>
		public void ChapterEnd(int chapterId)
		{
			// Chapter ids are compared against the list count. With chapters numbered 1 to 5,
			// ChapterEnd(5) returns here and saves nothing.
			if (chapterId >= playerInfo.playerChapter.chapters.Count)
				return;

			// Tries the list slot whose index equals chapterId first, and searches by id when that
			// slot holds a different chapter.
			Chapter chapter = playerInfo.playerChapter.chapters [chapterId];
			if (chapterId != chapter.chapterId) {
				chapter = GetChapterById (chapterId);
			}
			// The next chapter becomes current. With chapters numbered 1 to 5, ChapterEnd(2) sets
			// chapterId to 3 and marks chapter 3 shown. It unlocks chapter 3 only if it is free or
			// already paid for, then saves.
			int _chapterId = chapterId+1;
			if (_chapterId <= playerInfo.playerChapter.chapters.Count) {
				playerInfo.playerChapter.chapterId = _chapterId;

				Chapter c = GetChapterById (_chapterId);
				if (_chapterId != c.chapterId) {
					c = GetChapterById (_chapterId);
				}
				c.isShow = true;
				if (c.isFree || c.hasPayed) {
					c.isUnlocked = true;
				}
			}
			RecordPlayerInfo ();
		}

		/// <summary>
		/// 根据ChapterID 获取
		/// </summary>
		/// <param name="chapterId"></param>
		public Chapter GetChapterById(int chapterId)
		{
			// Linear search returning the first chapter whose id matches, or null if none does.
			for (int i = 0; i < playerInfo.playerChapter.chapters.Count; i++)
			{
				if (playerInfo.playerChapter.chapters[i].chapterId == chapterId)
				{
					return playerInfo.playerChapter.chapters[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 添加主界面皮肤
		/// </summary>
		public void AddMenuPay(string str)
		{
			// The skin dictionary is created on first use. A key already present is left alone and
			// nothing is saved; a new key is stored with value 1 and written to disk.
			if (playerInfo.menuPay == null)
			{
				playerInfo.menuPay = new Dictionary<string, int>();
			}
			if (playerInfo.menuPay.ContainsKey(str))
			{
                return;
            }
			playerInfo.menuPay.Add(str, 1);
            RecordPlayerInfo();
		}


        /// <summary>
        /// 测试是否有皮肤
        /// </summary>
        public int GetMenuPay(string str)
        {
            // Returns the stored value, which AddMenuPay sets to 1, or 0 for an unknown key;
            // creating the dictionary here is not saved.
            if (playerInfo.menuPay == null)
            {
                playerInfo.menuPay = new Dictionary<string, int>();
            }
            if (playerInfo.menuPay.ContainsKey(str))
            {
                return playerInfo.menuPay[str];
            }
            return 0;
        }

        /// <summary>
        /// 添加弹出界面
        /// </summary>
        public void AddEvaluateView()
        {
            // Each call adds one and writes the file at once.
            playerInfo.iEvaluateView++;
            RecordPlayerInfo();
        }

        /// <summary>
        /// 获取弹出界面次数
        /// </summary>
        public int GetEvaluateView()
        {
            return playerInfo.iEvaluateView;
        }

		/// <summary>
		/// 加载变量
		/// </summary>
		/// <param name="keys">表量名</param>
		public object LoadVariable(string keys)
		{
			// A missing key and a key stored with a null value both return null. Unlike menuPay,
			// variables is not created here, so it must already exist in playerInfo.
			if (playerInfo.variables.ContainsKey(keys))
			{
				return playerInfo.variables[keys];
			}
			else
			{
				return null;
			}
		}


		public void SaveVariable(string keys, object variable)
		{

			// Adds or overwrites the value for keys; the change stays in memory until
			// RecordPlayerInfo runs.
			if (playerInfo.variables.ContainsKey(keys))
			{
				playerInfo.variables[keys] = variable;
			}
			else
			{
				playerInfo.variables.Add(keys, variable);
			}
		}

		/// <summary>
		/// 加载Notebook
		/// </summary>
		/// <param name="keys">表量名</param>
		public object LoadNoteVariable(string keys)
		{
			// Same lookup as LoadVariable but on noteVariables; a missing key gives null.
			if (playerInfo.noteVariables.ContainsKey(keys))
			{
				return playerInfo.noteVariables[keys];
			}
			else
			{
				return null;
			}
		}


		public void SaveNoteVariable(string keys, object variable)
		{

			// Adds or overwrites in noteVariables; this is not saved until RecordPlayerInfo runs.
			if (playerInfo.noteVariables.ContainsKey(keys))
			{
				playerInfo.noteVariables[keys] = variable;
			}
			else
			{
				playerInfo.noteVariables.Add(keys, variable);
			}
		}
	}
}
