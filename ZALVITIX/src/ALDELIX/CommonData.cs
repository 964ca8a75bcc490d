/*
 * Shared static settings and lookups for the book. It holds one NativeBlock whose bookId and
 * userId build the local archive folders. It also maps speaker names to icon indexes and exposes
 * fixed reporting and PlayerPrefs key strings.
 */
using System;
using GamebookEngine;
using GamebookEngine.FungusIntegration;
using UnityEngine;

namespace ALDELIX
{
    public static class CommonData
    {   
        /// <summary>
        /// The position in this array is the icon id that GetIconId returns, so reordering or
        /// inserting names shifts every later id.
        /// </summary>
        public static string[] icons = new string[] { "崔安东", "范伦", "韩主编", "altenia", "李秋", "李夏", "陆晓", "穆辰雨", "齐北", "齐鹏", "佟离", "闻雯", "小路", "夕雨" , "卢宇" ,"编剧R姐" };

        /// <summary>
        /// The Get* methods and the archive paths all read this one instance, so changing its
        /// fields changes what they all return.
        /// </summary>
        public static NativeBlock nativeBlock = new NativeBlock()
        {
            assetBundle = string.Empty, bookId = "ALDELIX", chapterId = string.Empty
        };

        public static int chaperId = 1;
        public static string LocalArchivePath
        {
            get { return Application.persistentDataPath+ "/" + nativeBlock.bookId + "/"; }
        }
        public static string LocalArchiveDataPath
        {
            // Both paths end in "/", and per-user data sits inside the book folder, e.g.
            // persistentDataPath/ALDELIX/<userId>/ with the default bookId.
            get { return LocalArchivePath + nativeBlock.userId + "/"; }
        }

        public const string DATA_REPORT_START_READING = "avg_event_0033";
        public const string DATA_REPORT_RESTART_READING = "avg_event_0034";

        #region 剧情收藏
        public const string MUSIC_COLLECT_PLAYERPREFS_KEY = "notebook_music";
        public const string DATE_COLLECT_PLAYERPREFS_KEY = "notebook_date";
        public const string GIRLFRIEND_COLLECT_PLAYERPREFS_KEY = "notebook_girlfriend";
        public const string GLASSHOUSE_COLLECT_PLAYERPREFS_KEY = "notebook_glasshouse";
        #endregion
        public static string GetBookId()
        {
            return nativeBlock.bookId;
        }
        public static string GetUserId()
        {
            return nativeBlock.userId;
        }
        public static string GetBookName(){
            return nativeBlock.bookName;
        }
        /// <summary>
        /// Returns the first index whose entry equals or is contained in name, so earlier entries
        /// win. "李夏老师" gives 5, and null, empty or unmatched names give -1.
        /// </summary>
        public static int GetIconId(string name)
        {
            if (name == null || name.Length <= 0)
            {
                return -1;
            }

            for (int i = 0; i < icons.Length; i++)
            {
                if (icons[i].Equals(name) || name.IndexOf(icons[i]) >= 0)
                    return i;

            }
            return -1;
        }

        /// <summary>
        /// Fixed values that do not depend on the player or the chapter list.
        /// </summary>
        public static int OpenChapterId
        {
            get { return 10; }
        }

		public static int OpenCVChapterId
		{
			get { return 2; }
		}
    }
}
