/*
 * Models one chapter of a book as a saveable state machine that moves through ChapterState values
 * as it is unlocked, purchased, downloaded, played and completed. The downloader supplies the
 * episode ID that marks the chapter as downloaded. Play needs that ID, and a purchase when one is
 * required, and then hooks the episode resolver so that the matching loaded episode becomes the
 * playing one. Progress from the playing episode is copied into a cached episode save state on
 * Complete and on every GetSaveState. RestoreFromSaveState refills the state, the episode ID and
 * that cache.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Episodes;
using RSG;
using UnityEngine;
using SaveState = ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.BookStore
{
    [Serializable]
    public class Chapter : ZALVITIX.Core.SaveState.ISaveable, ZALVITIX.Core.SaveState.ILoadable
    {
        #region ChapterState Enum

        /// <summary>
        /// Declaration order matters: comparisons such as State &gt;= Purchased rely on ComingSoon
        /// &lt; Locked &lt; Unlocked &lt; Purchased &lt; Playing &lt; Completed, so inserting a
        /// member changes which states count as unlocked or purchased.
        /// </summary>
        public enum ChapterState
        {
            ComingSoon,
            Locked,
            Unlocked,
            Purchased,
            Playing,
            Completed,
        }

        #endregion

        public event Action Purchased;
        public event Action Started;
        public event Action Completed;

        public string ID { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public Book Book { get; private set; }
        public IEpisodeSource EpisodeSource { get; private set; }
        public int Number { get; private set; }
        public string ReleaseTag { get; set; }
        public string EpisodeID { get; private set; }

		public bool IsPurchased
		{
		    // True in Purchased, Playing and Completed, so a finished chapter still counts as
		    // bought.
		    get { return State >= ChapterState.Purchased; }
		}

        public bool IsDownloaded
        {
            // EpisodeID is set only by a finished download or a restored save state.
            get { return EpisodeID != null; }
        }

        public IEpisodeDownloader EpisodeDownloader
        {
            get { return _episodeDownloader; }
        }

        public string GetDisplayTitle()
        {
            return String.Format("{0}, Chapter {1}", Book.GetDisplayTitle(), Number);
        }

        public ChapterState State
        {
            // Without a downloader the chapter always reads as ComingSoon, whatever _state holds;
            // the setter still writes _state.
            get { return _episodeDownloader != null ? _state : ChapterState.ComingSoon; }
            private set { _state = value; }
        }

        public int CompletionCount { get { return Book.GetChapterCompletionCount(ID); } }

        public bool RequiresPurchase { get; private set; }

        /// <summary>
        /// The downloader field is readonly, so a chapter built with a null episodeDownloader reads
        /// as ComingSoon for its whole life.
        /// </summary>
        public Chapter(string id, string title, string description, IEpisodeDownloader episodeDownloader, Book book, int version, int number, bool requiresPurchase = true, IEpisodeSource episodeSource = null)
        {
            ID = id;
            Title = title;
            Description = description;

            _episodeDownloader = episodeDownloader;

            Book = book;
            Number = number;
            RequiresPurchase = requiresPurchase;
            State = ChapterState.Locked;
            EpisodeSource = episodeSource;
        }

        public void Lock()
        {
            State = ChapterState.Locked;
        }

        /// <summary>
        /// Moves a Locked or ComingSoon chapter to Unlocked without lowering later states. A
        /// chapter that needs no purchase then goes to Purchased, and that assignment is
        /// unconditional, so a free chapter in Playing or Completed is set back to Purchased.
        /// </summary>
        public void Unlock()
        {
            if (State < ChapterState.Unlocked)
            {
                State = ChapterState.Unlocked;
            }

            if (!RequiresPurchase)
            {
                State = ChapterState.Purchased;
            }
        }

        public void Purchase()
        {
            if (State < ChapterState.Purchased)
            {
                State = ChapterState.Purchased;
            }

            // Raised on every call, even when the chapter was already purchased.
            if (Purchased != null)
            {
                Purchased();
            }
        }

        public void Play(ILoadedEpisodeResolver episodeResolver)
        {
            // Both guards only log and return, leaving the state and the resolver's listener
            // untouched.
            if (RequiresPurchase && !IsPurchased)
            {
                Debug.LogError("Need to purchase chapter " + ID + " before playing");
                return;
            }

            if (!IsDownloaded)
            {
                Debug.LogError("Need to download resources for chapter " + ID + " before playing");
                return;
            }

            State = ChapterState.Playing;

            // The assignment replaces any listener the resolver held, so only this chapter
            // receives the next loaded episode.
            episodeResolver.EpisodeLoadedListener = OnEpisodeLoaded;

            if (Started != null)
            {
                Started();
            }
        }

        public void Complete()
        {
            State = ChapterState.Completed;

            // Copies the progress before dropping the episode so that GetSaveState can still write
            // it after completion.
            if (_playingEpisode != null) {
                _cachedEpisodeSaveState = _playingEpisode.GetSaveState() as ZALVITIX.Core.SaveState.EpisodeSaveState;
             	_playingEpisode = null;
            }

            if (Completed != null)
            {
                Completed();
            }
        }

        /// <summary>
        /// Resolves at once when there is no downloader; otherwise it stores the downloaded episode
        /// ID, which makes IsDownloaded true. A rejected download leaves EpisodeID as it was.
        /// </summary>
        public IPromise DownloadResourcesAsync() {
            if (_episodeDownloader != null) {
                return _episodeDownloader.DownloadEpisodeAsync().Then((episodeID) => {
                    OnFinishEpisodeDownload(episodeID);
                });
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Behaves the same as DownloadResourcesAsync.
        /// </summary>
        public IPromise DownloadEpisodeAsync()
        {
            if (_episodeDownloader != null)
            {
                return _episodeDownloader.DownloadEpisodeAsync().Then((episodeID) => {
                    OnFinishEpisodeDownload(episodeID);
                });
            }

            return Promise.Resolved();
        }
		
		public ZALVITIX.Core.SaveState.ISaveStateItem GetSaveState() {
            // Refreshes the cache from the live episode so that a save taken mid-play holds the
            // current progress.
            if (_playingEpisode != null) {
                _cachedEpisodeSaveState = _playingEpisode.GetSaveState() as ZALVITIX.Core.SaveState.EpisodeSaveState;
            }
                    
		    var chapterSaveState = new SaveState.ChapterSaveState();
		    chapterSaveState.SavedEntityID = ID;
		    chapterSaveState.ChapterNumber = Number;
            // Stored as the enum name, e.g. "Purchased", and read back by Enum.TryParse on
            // restore; the getter's value is used, so a chapter without a downloader saves
            // "ComingSoon".
            chapterSaveState.CurrentState = State.ToString(); 
            chapterSaveState.EpisodeID = EpisodeID; 
            chapterSaveState.EpisodeSaveState = _cachedEpisodeSaveState;
            
		    return chapterSaveState;
		}
		
		public void RestoreFromSaveState(ZALVITIX.Core.SaveState.ISaveStateItem saveState) {
            var chapterSaveState = saveState as SaveState.ChapterSaveState;
		    // Accepts only a ChapterSaveState whose ID and chapter number both match this chapter;
		    // anything else is logged and ignored.
		    if (chapterSaveState == null || chapterSaveState.SavedEntityID != ID || chapterSaveState.ChapterNumber != Number) {
		        Debug.LogError("Invalid save sate for chapter: " + ID);
		        return;
		    }
		    
            ChapterState parsedState;
            // An unparseable state string keeps the current state, but the episode ID and cached
            // progress below are still restored.
            if (Enum.TryParse(chapterSaveState.CurrentState, out parsedState)) {
                State = parsedState; 
            }
            
            EpisodeID = chapterSaveState.EpisodeID; 
            _cachedEpisodeSaveState = chapterSaveState.EpisodeSaveState;
		}

	    /// <summary>
	    /// Clears both the live and the cached progress, so the next GetSaveState writes no episode
	    /// state unless an episode loads again.
	    /// </summary>
	    public void ResetEpisodeProgress() {
	        _playingEpisode = null;
	        _cachedEpisodeSaveState = null;
	    }

        public bool IsFocused()
        {
            return Book.IsChapterFocused(this);
        }

        /// <summary>
        /// Equality and hashing go by ID alone, so two instances with the same ID match as
        /// dictionary keys; ID must be non-null for GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            var chapter = obj as Chapter;
            return chapter != null && chapter.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        private readonly IEpisodeDownloader _episodeDownloader;

        private ChapterState _state;
        private IEpisode _playingEpisode;
        /// <summary>
        /// The last known episode progress, kept after the episode stops playing; this is what
        /// GetSaveState writes.
        /// </summary>
        private ZALVITIX.Core.SaveState.EpisodeSaveState _cachedEpisodeSaveState;

        private void OnFinishEpisodeDownload(string episodeID)
        {
            EpisodeID = episodeID;
        }

        private void OnEpisodeLoaded(IEpisode episode) {
		
		    // Only this chapter's downloaded episode is adopted. The previous one is unsubscribed
		    // first so that reset handlers do not pile up.
		    if (episode.ID == EpisodeID) {
                if (_playingEpisode != null) {
                    _playingEpisode.PlaybackReset -= Episode_PlaybackReset;
                }
            
                _playingEpisode = episode;
                _playingEpisode.PlaybackReset += Episode_PlaybackReset;
            }
        }

        private void Episode_PlaybackReset(IEpisode episode) {
            // After a reset the cached progress is kept, but it is no longer refreshed from that
            // episode.
            if (episode == _playingEpisode) {
                _playingEpisode = null;
                episode.PlaybackReset -= Episode_PlaybackReset;
            }
        }
    }
}
