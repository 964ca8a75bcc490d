/*
 * Collects story review entries, each a character and a line of content, in memory while the story
 * plays. It writes them into and reads them from a save slot's _Review.json file. Each entry is
 * stored as its own JSON string inside a wrapper object, because JsonUtility cannot serialize a
 * bare list at the top level. SaveManager.Save calls Save after rebuilding the slot folder, so the
 * file reflects the cache at that moment.
 */
namespace ALDELIX
{
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public sealed class StoryReviewManager : COMSingleton<StoryReviewManager>
    {
        [System.Serializable]
        public class ReviewItem
        {
            public string character;
            public string content;
        }

        [System.Serializable]
        private class SaveStoryReview
        {
            public List<string> listReviewItemStrings = new List<string>();
        }

        private SaveStoryReview saveStoryReview = new SaveStoryReview();
        private List<ReviewItem> listCacheReviewItems = new List<ReviewItem>();
        public List<ReviewItem> ListCacheReviewItems
        {
            get
            {
                return listCacheReviewItems;
            }
        }

        /// <summary>
        /// Appends without checking for duplicates; the cache is replaced only by a successful
        /// Load.
        /// </summary>
        public void CacheReviewItem(ReviewItem item)
        {
            listCacheReviewItems.Add(item);
        }

        /// <summary>
        /// An empty cache writes nothing, so the slot ends up with no review file after SaveManager
        /// recreates its folder.
        /// </summary>
        public void Save(string savePointKey)
        {
            if (listCacheReviewItems.Count > 0) {
                saveStoryReview.listReviewItemStrings.Clear();
                for (int i = 0; i < listCacheReviewItems.Count; i++) {
                    saveStoryReview.listReviewItemStrings.Add(JsonUtility.ToJson(listCacheReviewItems[i]));
                }
                string content = JsonUtility.ToJson(saveStoryReview, true);
                if (!string.IsNullOrEmpty(content))
                {
                    string path = SaveManager.Instance.GetSavePointPath(savePointKey) + savePointKey + "_Review.json";
                    FileInfo file = new FileInfo(path);
                    file.Directory.Create();
                    File.WriteAllText(path, content);
                }
            }
        }

        /// <summary>
        /// Replaces the cache only when the file exists and parses into a non-null list. A missing,
        /// empty or unreadable file keeps the current cache as it was.
        /// </summary>
        public void Load(string savePointKey)
        {
            string jsonData = string.Empty;
            string path = SaveManager.Instance.GetSavePointPath(savePointKey) + savePointKey + "_Review.json";
            if (File.Exists(path))
            {
                jsonData = File.ReadAllText(path);
            }
            if (!string.IsNullOrEmpty(jsonData)) {
                SaveStoryReview storyReview = JsonUtility.FromJson<SaveStoryReview>(jsonData);
                if (storyReview != null && storyReview.listReviewItemStrings != null) {
                    listCacheReviewItems.Clear();
                    for (int i=0;i<storyReview.listReviewItemStrings.Count;i++) {
                        listCacheReviewItems.Add(JsonUtility.FromJson<ReviewItem>(storyReview.listReviewItemStrings[i]));
                    }
                }
            }
        }

    }
}
