/*
 * Models one book in the store: its metadata and image loaders, its ordered chapters, its
 * purchased premium options, its per-chapter completion counts and a pin flag. AddChapter
 * subscribes to each chapter's Purchased, Started and Completed events. The handlers move
 * CurrentChapterNumber forward, unlock the next chapter, count completions and raise the book's
 * own events. GetSaveState and the two restore methods move this state to and from BookSaveState.
 * Equality and hashing use only ID.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public class Book : ISaveable, ILoadable, ZALVITIX.Core.IIDIdentified<string>
    {
        /// <summary>
        /// ChapterProgressUpdated fires on chapter purchase, start and completion.
        /// NonChapterBookStateUpdated fires on a real pin change through the setter, on a premium
        /// purchase and on chapter completion.
        /// </summary>
        public event Action<Book, Chapter> ChapterProgressUpdated;
        public event Action<Book> NonChapterBookStateUpdated;

        /// <summary>
        /// Kept as text converted from the constructor's int. It is used only in the display
        /// titles.
        /// </summary>
        public string Number { get; private set; }
        public string ID { get; private set; }
        public string Story { get; private set; }
        public string Tag { get; private set; }
        public string EpisodeFormatVersion { get; private set; }
        public bool IsPromoted { get; private set; }
        public bool IsDefault { get; private set; }
        public string ReleaseTag { get; private set; }
        public IImageLoader BookCoverLoader { get; private set; }
        public IImageLoader ChapterCardImageLoader { get; private set; }
        public IImageLoader BookLoadingImageLoader { get; private set; }
        public IImageLoader BookPromotionBannerLoader { get; private set; }

        /// <summary>
        /// Keyed by tier id and replaced wholesale by the PremiumTiers setter.
        /// </summary>
        private Dictionary<string, PremiumTier> _premiumTiers = new Dictionary<string, PremiumTier>();

        private List<Chapter> _chapters;
        private bool _isPinned;
        /// <summary>
        /// Can be larger than the number of chapters added so far. GetProgress uses whichever is
        /// larger.
        /// </summary>
        private int _totalPlannedChapters;
        private HashSet<string> _purchasedPremiumOptions;
        /// <summary>
        /// Keyed by chapter ID. A missing key counts as zero completions.
        /// </summary>
        private Dictionary<string, int> _chapterCompletionCounts;

        public Book(
            string id,
            int number,
            string story,
            string episodeFormatVersion,
            int totalPlannedChapters,
            bool isPromoted,
            bool isDefault,
            string releaseTag,
            IImageLoader bookCoverLoader,
            IImageLoader chapterCardImageLoader,
            IImageLoader bookLoadingImageLoader,
            IImageLoader bookPromotionBannerLoader,
            string tag = null)
        {
            ID = id;
            Story = story;
            Number = number.ToString();
            EpisodeFormatVersion = episodeFormatVersion;
            _totalPlannedChapters = totalPlannedChapters;
            IsPromoted = isPromoted;
            IsDefault = isDefault;
            ReleaseTag = releaseTag;
            Tag = tag;

            _chapters = new List<Chapter>();
            BookCoverLoader = bookCoverLoader;
            ChapterCardImageLoader = chapterCardImageLoader;
            BookLoadingImageLoader = bookLoadingImageLoader;
            BookPromotionBannerLoader = bookPromotionBannerLoader;

            _purchasedPremiumOptions = new HashSet<string>();
            _chapterCompletionCounts = new Dictionary<string, int>();
        }

        public IEnumerable<Chapter> Chapters { get { return _chapters; } }
        /// <summary>
        /// Looks only at the first chapter and is false when no chapters exist. The check relies on
        /// ChapterState values being ordered, with Playing below Completed.
        /// </summary>
        public bool IsStarted { get { return _chapters.Count > 0 && _chapters[0].State >= Chapter.ChapterState.Playing; } }
        /// <summary>
        /// Looks only at the last chapter, so completing earlier chapters alone does not make the
        /// book complete.
        /// </summary>
        public bool IsCompleted { get { return _chapters.Count > 0 && _chapters[_chapters.Count - 1].State >= Chapter.ChapterState.Completed; } }
        public Dictionary<string, PremiumTier> PremiumTiers
        {
            get { return _premiumTiers; }
            set { _premiumTiers = value; }
        }

        public bool IsPinned
        {
            get { return _isPinned; }
            set
            {
                // The event fires only on an actual change, so assigning the current value is
                // silent. Chapter_Started and the restore methods write _isPinned directly and
                // raise nothing.
                var didChange = _isPinned != value;
                _isPinned = value;

                if (didChange)
                {
                    OnNonChapterBookStateUpdated();
                }
            }
        }

        /// <summary>
        /// Holds a chapter Number, not a list index. It is 0 after ResetProgress and is set by
        /// Chapter_Started and Chapter_Completed.
        /// </summary>
        public int CurrentChapterNumber { get; private set; }
        public int TotalPlannedChapters { get { return _totalPlannedChapters; } }

        public void AddChapter(Chapter chapter)
        {
            // Only the first chapter added is unlocked here. The chapters after it keep whatever
            // lock state they arrive with.
            if (_chapters.Count == 0)
            {
                chapter.Unlock();
            }

            _chapters.Add(chapter);

            // Each lambda captures its chapter so the handler knows which chapter fired. Adding
            // the same chapter twice would subscribe it twice.
            chapter.Purchased += () => Chapter_Purchased(chapter);
            chapter.Started += () => Chapter_Started(chapter);
            chapter.Completed += () => Chapter_Completed(chapter);
        }

        public string GetDisplayTitle()
        {
            return string.Format("{0}: Book {1}", Story, Number);
        }

        public string GetDisplayTitleWithLinebreak()
        {
            return string.Format("{0}:\nBook {1}", Story, Number);
        }

        public float GetProgress()
        {
            // The denominator is the larger of planned and loaded counts. For example, 4 planned
            // with 2 loaded divides by 4, while 2 planned with 3 loaded divides by 3.
            int totalChapterCount = _totalPlannedChapters <= _chapters.Count ? _chapters.Count : _totalPlannedChapters;
            if (totalChapterCount == 0)
                return 0;

            // A completed chapter counts 1 and a started one counts 0.5. With 4 planned, one
            // completed and one playing, the result is 1.5 / 4 = 0.375.
            float completedChaptersCount = 0;

            foreach (var chapter in _chapters)
            {
                if (chapter.State >= Chapter.ChapterState.Completed)
                {
                    completedChaptersCount += 1 /*mark complete */;
                }
                else if (chapter.State >= Chapter.ChapterState.Playing) 
                {
                    completedChaptersCount += 0.5f /*mark inprogress */;
                }
            }

            return completedChaptersCount / totalChapterCount;
        }

        /// <summary>
        /// Returns every chapter to locked with no episode progress, then unlocks the chapter whose
        /// Number is 1. Premium purchases, completion counts and the pin flag are left alone.
        /// </summary>
        public void ResetProgress()
        {
            CurrentChapterNumber = 0;

            foreach (var chapter in _chapters)
            {
                chapter.ResetEpisodeProgress();
                chapter.Lock();

                if (chapter.Number == 1)
                {
                    chapter.Unlock();
                }
            }
        }

        public void MarkPremiumOptionPurchased(string optionID)
        {
            // Adding an id that is already present changes nothing, but the event still fires.
            _purchasedPremiumOptions.Add(optionID);
            OnNonChapterBookStateUpdated();
        }

        public bool IsPremiumOptionAlreadyPurchased(string optionID)
        {
            return _purchasedPremiumOptions.Contains(optionID);
        }

        /// <summary>
        /// Returns 0 for chapters that have never been completed.
        /// </summary>
        public int GetChapterCompletionCount(string chapterID)
        {
            var completionCount = 0;

            if (_chapterCompletionCounts.ContainsKey(chapterID))
            {
                completionCount = _chapterCompletionCounts[chapterID];
            }

            return completionCount;
        }

        #region ISaveable

        /// <summary>
        /// Writes the ID, pin flag, purchased options and completion counts. CurrentChapterNumber
        /// and chapter states are not assigned here.
        /// </summary>
        public ISaveStateItem GetSaveState()
        {
            var saveState = new BookSaveState();
            saveState.SavedEntityID = ID;
            saveState.IsPinned = _isPinned;
            saveState.PurchasedPremiumOptions = _purchasedPremiumOptions;
            saveState.ChapterCompletionCounts = _chapterCompletionCounts;
            return saveState;
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            BookSaveState bookSaveState = saveState as BookSaveState;
            // A state of the wrong type or for another book is logged and ignored, leaving this
            // book untouched.
            if (bookSaveState == null || bookSaveState.SavedEntityID != ID)
            {
                Debug.LogError("Invalid save state for book: " + ID);
                return;
            }

            // Resetting first means chapters that have no saved state end up locked, except
            // chapter 1.
            ResetProgress();

            CurrentChapterNumber = bookSaveState.CurrentChapterNumber;
            foreach (var chapterSaveState in bookSaveState.ChapterSaveStates.Values)
            {
                // Saved chapter states whose ID matches no loaded chapter are skipped.
                var chapter = _chapters.Find(c => c.ID == chapterSaveState.SavedEntityID);
                if (chapter != null)
                {
                    chapter.RestoreFromSaveState(chapterSaveState);
                }
            }

            // Unlocks the chapter after the last completed one. If index 2 of 5 is completed,
            // index 3 is unlocked. Nothing is unlocked when no chapter is completed, because
            // chapter 1 is already open, or when the last chapter is completed.
            var lastCompletedChapterIndex = GetLastCompletedChapterIndex();

            if (lastCompletedChapterIndex >= 0 && lastCompletedChapterIndex < _chapters.Count - 1)
            {
                _chapters[lastCompletedChapterIndex + 1].Unlock();
            }

            // Merged into the existing set, which ResetProgress does not clear, so options already
            // marked stay marked.
            _purchasedPremiumOptions.AddRange(bookSaveState.PurchasedPremiumOptions);

            // Counts are replaced, not merged. A null saved map leaves them empty.
            _chapterCompletionCounts.Clear();
            if (bookSaveState.ChapterCompletionCounts != null)
            {
                foreach (var kvp in bookSaveState.ChapterCompletionCounts)
                {
                    _chapterCompletionCounts[kvp.Key] = kvp.Value;
                }
            }

            // Set through the field, so NonChapterBookStateUpdated is not raised by a restore.
            this._isPinned = bookSaveState.IsPinned;
        }

        /// <summary>
        /// Restores like RestoreFromSaveState, but without calling ResetProgress and without
        /// unlocking the chapter after the last completed one, so chapters absent from the save
        /// keep their current state.
        /// </summary>
        public void RestoreFromSaveState_PELRIMEX(ISaveStateItem saveState)
        {
            BookSaveState bookSaveState = saveState as BookSaveState;
            if (bookSaveState == null || bookSaveState.SavedEntityID != ID)
            {
                Debug.LogError("Invalid save state for book: " + ID);
                return;
            }

            CurrentChapterNumber = bookSaveState.CurrentChapterNumber;
            foreach (var chapterSaveState in bookSaveState.ChapterSaveStates.Values)
            {
                var chapter = _chapters.Find(c => c.ID == chapterSaveState.SavedEntityID);
                if (chapter != null)
                {
                    chapter.RestoreFromSaveState(chapterSaveState);
                }
            }

            _purchasedPremiumOptions.AddRange(bookSaveState.PurchasedPremiumOptions);

            _chapterCompletionCounts.Clear();
            if (bookSaveState.ChapterCompletionCounts != null)
            {
                foreach (var kvp in bookSaveState.ChapterCompletionCounts)
                {
                    _chapterCompletionCounts[kvp.Key] = kvp.Value;
                }
            }

            this._isPinned = bookSaveState.IsPinned;
        }

        #endregion

        /// <summary>
        /// Picks the chapter after the last completed one, clamped to the end. With none completed,
        /// -1 + 1 gives 0. With all 5 completed, 5 is clamped to 4. With no chapters the result is
        /// -1.
        /// </summary>
        public int GetFocusedChapterIndex()
        {
            var focusedChapterIndex = GetLastCompletedChapterIndex() + 1;
            if (focusedChapterIndex >= _chapters.Count)
                focusedChapterIndex = _chapters.Count - 1;

            return focusedChapterIndex;
        }

        public bool IsChapterFocused(Chapter chapter)
        {
            var focusedChapterIndex = GetFocusedChapterIndex();
            // IndexOf gives -1 for a chapter not in the list. That matches the focused index only
            // when the book has no chapters.
            var chapterIndex = _chapters.IndexOf(chapter);
            return focusedChapterIndex == chapterIndex;
        }

        public PremiumTier GetPremiumTier(string tierId)
        {
            PremiumTier tier;
            // A null or empty id, or an unknown id, yields null instead of an exception.
            if (!String.IsNullOrEmpty(tierId) && _premiumTiers.TryGetValue(tierId, out tier))
            {
                return tier;
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            var book = obj as Book;
            if (book == null)
                return false;

            // Two Book instances with the same ID are equal regardless of their other data, and
            // GetHashCode matches this by hashing only ID.
            return book.ID == ID;
        }
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        private int GetLastCompletedChapterIndex()
        {
            // Returns -1 when no chapter has reached Completed, which the callers turn into index
            // 0 or no unlock.
            return _chapters.FindLastIndex(c => c.State >= Chapter.ChapterState.Completed);
        }

        private void IncrementChapterCompletionCount(string chapterID)
        {
            var completionCount = 0;

            if (_chapterCompletionCounts.ContainsKey(chapterID))
            {
                completionCount = _chapterCompletionCounts[chapterID];
            }

            // The first completion stores 1, and each later one adds 1.
            _chapterCompletionCounts[chapterID] = completionCount + 1;
        }

        #region Private Event Handlers

        private void Chapter_Purchased(Chapter chapter)
        {
            OnChapterProgressUpdated(chapter);
        }

        private void Chapter_Started(Chapter chapter)
        {
            // Also pins the book through the field, so only ChapterProgressUpdated is raised, not
            // NonChapterBookStateUpdated.
            CurrentChapterNumber = chapter.Number;

            _isPinned = true;

            OnChapterProgressUpdated(chapter);
        }

        private void Chapter_Completed(Chapter chapter)
        {
            var chapterNumber = chapter.Number;

            // Completing a chapter other than the current one is logged and ignored: nothing is
            // unlocked, nothing is counted and no events fire.
            if (chapterNumber != CurrentChapterNumber)
            {
                Debug.LogError(String.Format(
                    "Chapter number {0} does not match expected current number {1} in {2}.{3}",
                    chapterNumber, CurrentChapterNumber, GetType(), "Chapter_Completed"));
                
                return;
            }

            // Uses the chapter Number as the list index of the next chapter, so Numbers are
            // treated as one more than their index. Completing chapter 2 of 4 unlocks index 2 and
            // sets the current number to 3. Completing chapter 4 of 4 skips this and keeps 4.
            if (chapterNumber < _chapters.Count)
            {
                _chapters[chapterNumber].Unlock();
                CurrentChapterNumber = chapterNumber + 1;
            }

            // The count is incremented before the events, so handlers read the updated count.
            IncrementChapterCompletionCount(chapter.ID);

            OnChapterProgressUpdated(chapter);
            OnNonChapterBookStateUpdated();
        }

        #region Events

        private void OnChapterProgressUpdated(Chapter chapter)
        {
            // The null check keeps an event with no subscribers from throwing.
            if (ChapterProgressUpdated != null)
                ChapterProgressUpdated(this, chapter);
        }

        private void OnNonChapterBookStateUpdated()
        {
            if (NonChapterBookStateUpdated != null)
                NonChapterBookStateUpdated(this);
        }

        #endregion

        #endregion
    }
}
