/*
 * Runs one chapter of a book at a time: after a purchase check it gets the episode save state (a
 * server refresh first, then the local copy), downloads and plays the episode, and raises load and
 * start events around that work. When the playback controller reports the episode finished, it
 * completes the chapter, stores the finish through the save-state controller and shows an end
 * popup. The popup's buttons either hand off to the platform or raise StartNextChapterRequested.
 * The handlers subscribed in the constructor share the current chapter, its starting markers and
 * two flags: _isLoading guards server updates, and _isChapterEndActive lets the end popup come
 * back after the shop closes.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.GraphicNovelClient.UI;
using PELRIMEX.Adapter;
using PELRIMEX.Adapter.Core;
using PELRIMEX.Adapter.Purchases;
using RSG;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZALVITIX.GraphicNovelClient.Control
{
    /// <summary>
    /// Chapters receive this controller through chapter.Play(this), in both the first start and an
    /// in-place restart.
    /// </summary>
    public class ChapterInGameController : ILoadedEpisodeResolver
    {
        /// <summary>
        /// One shared stopwatch: GetEpisodeSaveStateOrNullAsync restarts it and
        /// GetLocalEpisodeSaveStateOrNull stops it, so the logged time covers the remote refresh
        /// plus the local lookup.
        /// </summary>
        readonly Stopwatch sw = new Stopwatch();

        private readonly PELRIMEXEpisodePlaybackController _episodePlaybackController;
        private readonly BookSaveStateController _saveStateController;
        private readonly CoreUIController _coreUIController;
        private readonly DataController _dataController;
        private readonly IAudioSFXPlayer _sfxPlayer;

        /// <summary>
        /// Set by StartChapter and cleared by Reset; most handlers below do nothing, or fall back
        /// to requesting the next chapter, when it is null.
        /// </summary>
        private Chapter _currentChapter;
        /// <summary>
        /// Kept so RestartChapterInGame can replay the episode with the same markers the chapter
        /// was first started with.
        /// </summary>
        private IEnumerable<IMarker> _latestStartChapterMarkerValues;
        /// <summary>
        /// True from chapter completion until the player leaves or restarts;
        /// CoreUIController_LastScreenHidden reads it to decide whether to reshow the end popup.
        /// </summary>
        private bool _isChapterEndActive;
        /// <summary>
        /// True from StartChapter until the load promise settles either way, so a server save
        /// update does not abort a chapter that is still loading.
        /// </summary>
        private bool _isLoading;

        public ChapterInGameController
        (
            PELRIMEXEpisodePlaybackController episodePlaybackController,
            BookSaveStateController saveStateController,
            CoreUIController coreUIController,
            DataController dataController,
            IAudioSFXPlayer sfxPlayer
        )
        {
            _episodePlaybackController = episodePlaybackController;
            _saveStateController = saveStateController;
            _coreUIController = coreUIController;
            _dataController = dataController;
            _sfxPlayer = sfxPlayer;

            // Finished playback drives the whole completion path: complete, save the finish, then
            // show the end popup.
            _episodePlaybackController.EpisodePlaybackFinished += EpisodePlaybackController_EpisodePlaybackFinished;

            _coreUIController.LastScreenHidden += CoreUIController_LastScreenHidden;
            _saveStateController.BookSaveStateUpdatedFromServer += SaveStateController_BookSaveStateUpdatedFromServer;
        }

        #region Public API

        public Chapter CurrentChapter => _currentChapter;

        /// <summary>
        /// 下一章可请求加载
        /// </summary>
        public event Action<Chapter> StartNextChapterRequested;

        /// <summary>
        /// 章节请求开始加载
        /// </summary>
        public event Action<Chapter> ChapterLoadStarted;
        /// <summary>
        /// 章节开始执行剧本
        /// </summary>
        public event Action<Chapter> ChapterStarted;

        public event Action<Chapter> ChapterCompleted;

        public event Action<Chapter> ChapterErrorEncountered;

        public event Action<string> EpisodeFormatVersionWasInvalid;

        /// <summary>
        /// 通知外部Episode加载后可执行回调
        /// </summary>
        public Action<IEpisode> EpisodeLoadedListener { private get; set; }

        /// <summary>
        /// 开始章节
        /// </summary>
        /// <param name="args"></param>
        public void StartChapter(StartChapterArgs args)
        {
            // A normal start reads the saved episode state so the player resumes where they left
            // off.
            StartChapter(args.Chapter, false, args.Markers);
        }

        /// <summary>
        /// 重新播放
        /// </summary>
        /// <param name="args"></param>
        public void RestartChapter(StartChapterArgs args)
        {
            // Passing true skips the save state entirely, so the episode starts fresh with only
            // the given markers.
            StartChapter(args.Chapter, true, args.Markers);
        }

        public void OnOptionSelected(IOption option)
        {
            // Options picked while no chapter is running are dropped without being recorded.
            if (_currentChapter != null)
            {
                _dataController.OnOptionSelected(_currentChapter, option);

                // If this was a premium option, then we want to record that it was clicked so that it can be marked as purchased in case
                // the user quits the app without completing the chapter, or something else that would make it not get properly saved.
                if (option.IsPremium)
                {
                    _currentChapter.Book.MarkPremiumOptionPurchased(option.ID);
                }
            }
        }

        /// <summary>
        /// 当章节没有完成时将游戏数据保存
        /// </summary>
        public void SaveCurrentChapterState()
        {
            if (_currentChapter == null)
            {
                return;
            }


            if (_episodePlaybackController.CurrentEpisode == null)
            {
                return;
            }

            // Completed and any later state skip saving; the ordering relies on ChapterState
            // values growing with progress.
            if (_currentChapter.State >= Chapter.ChapterState.Completed)
            {
                //Do not save current Chapter when it has just complete to avoid phantom data when next run.
                return;
            }

            // The as-cast yields null when the chapter returns a different save-state type, and
            // that null is passed on unchanged.
            ChapterSaveState chapterSaveState = _currentChapter.GetSaveState() as ChapterSaveState;
            _saveStateController.SaveCurrentChapterState(
                chapterSaveState,
                _currentChapter.ID,
                _currentChapter.Book.ID);
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// The GameBooksController may not be reinstantiated for an existing build. This is used to reset the flags that we set in the GameBooksController.
        /// </summary>
        public void Reset()
        {
            // Leaves _isLoading untouched, so a load still pending clears it itself when its
            // promise settles.
            _currentChapter = null;
            _latestStartChapterMarkerValues = null;
            _isChapterEndActive = false;
            HideChapterEndPopup();
        }

        /// <summary>
        /// 加载章节数据
        /// </summary>
        /// <param name="chapter"></param>
        /// <param name="ignoreSaveState"></param>
        /// <param name="previousMarkerValues"></param>
        private void StartChapter(Chapter chapter, bool ignoreSaveState = false, IEnumerable<IMarker> previousMarkerValues = null)
        {
            // Returns before any state changes, so CurrentChapter still refers to the previous
            // chapter and no load event fires.
            if (chapter.RequiresPurchase && !chapter.IsPurchased)
            {
                UnityEngine.Debug.LogError($"Chapter must be purchased before calling {this.GetType()}.{nameof(StartChapter)}()");
                return;
            }


            // State is set before loading so CurrentChapter, the option handler and the
            // server-update handler already see the new chapter during the download.
            _currentChapter = chapter;
            _latestStartChapterMarkerValues = previousMarkerValues;
            _isLoading = true;

            OnChapterLoadStarted(_currentChapter);


            IPromise loadEpisodePromise;
            if (ignoreSaveState)
            {
                loadEpisodePromise = this.LoadAndPlayChapterAsync(chapter, null, previousMarkerValues);
            }
            else
            {
                // The save-state lookup never rejects on a refresh failure, so only download or
                // playback errors reach the error handler below.
                loadEpisodePromise = this.GetEpisodeSaveStateOrNullAsync(chapter)
                    .Then(episodeSaveState => this.LoadAndPlayChapterAsync(chapter, episodeSaveState, previousMarkerValues));
            }

            // Both outcomes clear _isLoading; on failure the error is reported first, so the flag
            // is still true while the popup or format event is raised.
            loadEpisodePromise.Done(
                () => { _isLoading = false; },
                ex =>
                {
                    this.HandleChapterLoadingError(ex, chapter);
                    _isLoading = false;
                });
        }

        /// <summary>
        /// 读取章节游戏配置
        /// </summary>
        /// <param name="chapter"></param>
        /// <returns></returns>
        private IPromise<EpisodeSaveState> GetEpisodeSaveStateOrNullAsync(Chapter chapter)
        {
            sw.Restart();
            // On success the freshly refreshed local state is read; on failure the warning is
            // logged and the older local state is used instead. Either way the result is null when
            // no save exists for the chapter.
            return _saveStateController.RefreshBookSaveStateAsync(chapter.Book.ID)
                .Then(() =>Promise<EpisodeSaveState>.Resolved(this.GetLocalEpisodeSaveStateOrNull(chapter)))
                .Catch(ex =>
                {
                    UnityEngine.Debug.LogWarningFormat("Unable to refresh remote save state for chapter {0}: using local save state if it exists. Original error: {1}", chapter.ID, ex);
                    return this.GetLocalEpisodeSaveStateOrNull(chapter);
                });
        }

        private EpisodeSaveState GetLocalEpisodeSaveStateOrNull(Chapter chapter)
        {
            EpisodeSaveState episodeSaveState = null;

            // Checked before reading, so a missing chapter save yields null rather than a lookup
            // on absent data.
            if (_saveStateController.HasSaveStateForChapter(chapter.ID, chapter.Book.ID))
            {
                ChapterSaveState chapterSaveState = _saveStateController.GetSaveStateForChapter(chapter.ID, chapter.Book.ID);
                episodeSaveState = chapterSaveState.EpisodeSaveState;
            }
            sw.Stop();
            UnityEngine.Debug.LogFormat($">>> GetEpisodeSaveStateOrNullAsync ElapseTime:{sw.ElapsedMilliseconds} ms <<<");
            return episodeSaveState;
        }


        private IPromise LoadAndPlayChapterAsync(Chapter chapter, EpisodeSaveState episodeSaveState = null, IEnumerable<IMarker> previousMarkerValues = null)
        {
            // Captured in a local so the chained lambdas use the same instance.
            var episodePlaybackController = _episodePlaybackController;
            if (episodePlaybackController != null)
            {
                // The as-cast passes null when the chapter's downloader is a different type.
                episodePlaybackController.SetEpisodeDownloader(chapter.EpisodeDownloader as PELRIMEXEpisodeDownloader);
                // Order matters: download, then load and play the episode with the save state and
                // markers, then chapter.Play, then hand CurrentEpisode to the listener, then raise
                // ChapterStarted. A rejection at any step skips the rest and reaches
                // StartChapter's error callback.
                return chapter.DownloadEpisodeAsync()
                    .Then(() => episodePlaybackController.LoadAndPlayEpisodeAsync(chapter.EpisodeID, episodeSaveState, previousMarkerValues))
                    .Then(() => chapter.Play(this))
                    .Then(() => this.OnEpisodeLoaded(episodePlaybackController.CurrentEpisode))
                    .Then(() => this.OnChapterStarted(chapter));
            }
            else
            {
                return chapter.DownloadResourcesAsync()
                    .Then(() => chapter.Play(this))
                    .Then(() => episodePlaybackController.LoadAndPlayEpisodeAsync(chapter.EpisodeID, episodeSaveState, previousMarkerValues))
                    .Then(() => this.OnEpisodeLoaded(episodePlaybackController.CurrentEpisode))
                    .Then(() => this.OnChapterStarted(chapter));
            }
        }

        private IPromise ResolvePromiseAsync()
        {
            return Promise.Resolved();
        }

        private void RestartChapterInGame(Chapter chapter)
        {
            // Only the chapter that is currently running can be restarted in place; a mismatch is
            // logged and shown to the player.
            if (chapter == null || _currentChapter == null || chapter.ID != _currentChapter.ID)
            {
                string msg = $"Cannot restart chapter {chapter.ID} since it doesn't match the current chapter: {_currentChapter?.ID}";
                UnityEngine.Debug.LogError(msg);
                this.ShowErrorPopupWithSound(msg);
                return;
            }

            // The chapter can only can be restarted after finishing the chapter and hence the end popup will be activated. 
            this.HideChapterEndPopup();
            // Cleared so closing the shop afterwards does not bring back the end popup.
            _isChapterEndActive = false;

            _currentChapter = chapter;
            // Replays without downloading again or raising ChapterStarted: Play, RestartEpisode
            // with the stored markers, then the episode listener.
            _currentChapter.Play(this);
            _episodePlaybackController.RestartEpisode(chapter.EpisodeID, _latestStartChapterMarkerValues);
            this.OnEpisodeLoaded(_episodePlaybackController.CurrentEpisode);
        }

        private void HandleChapterLoadingError(Exception ex, Chapter chapter)
        {
            // A format-version failure only raises EpisodeFormatVersionWasInvalid, with no popup
            // and no log, leaving the response to subscribers.
            if (ex is InvalidEpisodeFormatVersionException formatVersionException)
            {
                EpisodeFormatVersionWasInvalid?.Invoke(formatVersionException.FormatVersion);
                return;
            }

            // The log gets the full exception including its stack, while the popup shows only the
            // message.
            string errorMessage = $"Error starting chapter {chapter.ID}: {ex}";
            this.ShowErrorPopupWithSound(ex.Message);
            UnityEngine.Debug.LogError(errorMessage);
        }

        private void ShowErrorPopupWithSound(string errorMessage)
        {
            // The dialog's only exit: confirm plays a sound, hides this dialog, then hands control
            // back to the platform screen.
            Action onClickConfirmButton = () =>
            {
                _sfxPlayer.Play(AudioConstants.UISounds.Button.PressPositive);
                _coreUIController.HidePopup("Popups.ConfirmationDialog");

                PlatformInterfaceProvider.Interface.ShowPlatform(false); //显示大平台（黑底白字显示）
            };

            //  Limit error message to 450 characters.
            if (errorMessage.Length > 450)
            {
                // For example, a 600-character message keeps its first 450 characters followed by
                // the truncation note.
                errorMessage = $"{errorMessage.Substring(0, 450)}\n\n(message truncated)";
            }

            //显示错误信息
            ConfirmationDialogPopupProperties popupProperties = new ConfirmationDialogPopupProperties
            {
                HeadlineText = "Error",
                DialogText = errorMessage,
                ConfirmButtonText = "返回",
                OnClickConfirmButton = onClickConfirmButton,
                CanBeDismissed = false
            };

            // The show sound plays before the popup opens; the popup cannot be dismissed, so only
            // the confirm callback closes it.
            _sfxPlayer.Play(AudioConstants.UISounds.Show.Popup);
            _coreUIController.ShowPopup("Popups.ConfirmationDialog", popupProperties);
        }


        #endregion

        #region Popups
        /// <summary>
        /// 显示章节完成奖励popup
        /// </summary>
        /// <param name="chapter"></param>
        private void ShowChapterRewardPopupWithSound(Chapter chapter)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.PurchaseConfirmation.Diamond);
            // Both buttons of the reward popup lead to OnChapterRewardContinue, which moves on to
            // the regular end popup.
            _coreUIController.ShowPopup("Popups.ChapterReward", this.GetChapterEndFirstTimePopupProperties(chapter));
        }

        /// <summary>
        /// 显示章节完成popup
        /// </summary>
        /// <param name="chapter"></param>
        private void ShowChapterEndPopupWithSound(Chapter chapter)
        {
            // The end popup's quit and continue buttons are wired in GetChapterEndPopupProperties.
            _coreUIController.ShowPopup("Popups.ChapterEnd", this.GetChapterEndPopupProperties(chapter));
        }

        private void HideChapterEndPopup()
        {
            _coreUIController.HidePopup("Popups.ChapterEnd");
        }


        private ChapterEndPopupProperties GetChapterEndPopupProperties(Chapter chapter)
        {
            // The restart cost is fixed at zero here, so the popup always receives 0.
            int chapterRestartCost = 0;
            return new ChapterEndPopupProperties
            {
                Chapter = chapter,
                ChapterRestartCost = chapterRestartCost,
                OnClickQuitButton = () => this.OnClickQuitButton(),
                OnClickContinueButton = () => this.OnClickContinueButton(),
            };
        }

        private ChapterRewardPopupProperties GetChapterEndFirstTimePopupProperties(Chapter chapter)
        {
            // The bonus amount comes from the data controller, and tapping the overlay acts the
            // same as confirming.
            return new ChapterRewardPopupProperties
            {
                Chapter = chapter,
                RewardSprite = null,
                BonusAmount = _dataController.GetFinishChapterFirstTimeBonus(),
                OnClickConfirmButton = () => this.OnChapterRewardContinue(chapter),
                OnClickOverlayButton = () => this.OnChapterRewardContinue(chapter)
            };
        }

        private void OnChapterRewardContinue(Chapter chapter)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Button.BuyDiamond);
            this.ShowChapterEndPopupWithSound(chapter);
        }
        #endregion

        #region Action Callbacks

        private void OnClickRestartButton(Chapter chapter)
        {
            _sfxPlayer.Play(AudioConstants.UISounds.Button.Restart);
            this.OnRestartChapterRequested(chapter);
        }

        private void OnClickContinueButton()
        {
            UnityEngine.Debug.Log("OnClickContinueButton");
            // The asset package download manager singleton is reset before asking the platform to
            // start the next chapter; this path does not raise StartNextChapterRequested.
            Singleton<PELRIMEXAssetPackageDownloadManager>.Instance.Reset();
            PlatformInterfaceProvider.Interface.StartNextChapter();
        }

        private void OnClickQuitButton()
        {
            UnityEngine.Debug.Log("OnClickQuitButton");
            // Quitting reports a null chapter, the same value used when a finish cannot be matched
            // or saved.
            this.OnStartNextChapterRequested(null);
        }


        private void OnRestartChapterRequested(Chapter chapter)
        {
            // The data controller decides whether a restart is allowed; success replays the
            // chapter in place, failure logs and shows an error popup.
            _dataController.TryRestartChapter(chapter,
                onSuccess: () => this.RestartChapterInGame(chapter),
                onFail: () =>
                {
                    string msg = $"{this.GetType()} unable to restart chapter: {chapter.ID}";
                    UnityEngine.Debug.LogError(msg);
                    this.ShowErrorPopupWithSound(msg);
                });
        }

        private void OnStartNextChapterRequested(Chapter chapter)
        {
            // The flag is cleared and the popup hidden before subscribers run, so a shop closing
            // later cannot reshow the end popup.
            _isChapterEndActive = false;
            this.HideChapterEndPopup();

            StartNextChapterRequested?.Invoke(chapter);
        }

        private void OnChapterLoadStarted(Chapter chapter)
        {
            ChapterLoadStarted?.Invoke(chapter);
        }

        private void OnChapterStarted(Chapter chapter)
        {
            ChapterStarted?.Invoke(chapter);
        }

        private void OnChapterCompleted(Chapter chapter)
        {
            // The flag is set before subscribers run, so any screen they open already sees the
            // chapter as ended.
            _isChapterEndActive = true;
            ChapterCompleted?.Invoke(chapter);
        }

        private void OnEpisodeLoaded(IEpisode episode)
        {
            EpisodeLoadedListener?.Invoke(episode);
        }

        #endregion

        #region Delegates

        private void SaveStateController_BookSaveStateUpdatedFromServer(string bookID)
        {

            // A server update for the running chapter's book, outside loading and with a
            // subscriber, abandons the chapter: Reset clears it and subscribers get the captured
            // chapter. Because Reset nulls the current chapter, the restore below is then skipped.
            // With no subscriber, or while loading, the chapter stays and only the book is
            // restored.
            if (this.CurrentChapter != null &&
                this.CurrentChapter.Book.ID == bookID &&
                !_isLoading &&
                ChapterErrorEncountered != null)
            {
                Chapter chapter = this.CurrentChapter;
                this.Reset();
                ChapterErrorEncountered(chapter);
            }

            //更新服务器同步后的存档数据
            if (this.CurrentChapter != null && this.CurrentChapter.Book.ID == bookID)
            {
                BookSaveState bookSaveState = _saveStateController.GetSaveStateDetailForBook(bookID);
                this.CurrentChapter.Book.RestoreFromSaveState_PELRIMEX(bookSaveState);
            }
        }

        /// <summary>
        /// 游戏剧本结束
        /// </summary>
        /// <param name="episode"></param>
        private void EpisodePlaybackController_EpisodePlaybackFinished(IEpisode episode)
        {
            // An unmatched or missing episode skips completion and goes straight to the
            // next-chapter request with null.
            if (episode == null || _currentChapter == null || episode.ID != _currentChapter.EpisodeID)
            {
                UnityEngine.Debug.LogWarning($"Current chapter {_currentChapter} does does match episode argument in {this.GetType()}");
                this.OnStartNextChapterRequested(null);
                return;
            }

            // Subscribers are notified before chapter.Complete runs. The finish is then saved, and
            // the save's outcome decides between the end popup and a next-chapter request.
            OnChapterCompleted(_currentChapter);
            _currentChapter.Complete();

            //设置该章节结束与本地存档详细并上传服务器进度 显示游戏完成popup，用户点击继续按钮进行下一章
            _saveStateController.SaveFinishChapter(_currentChapter.Book.ID, _currentChapter.ID)
                .Done(() => { this.OnFinishChapterResolve(); },
                    ex => { this.OnFinishChapterReject(ex); });
        }

        /// <summary>
        /// 章节上传进度成功,显示章节完成popup
        /// </summary>
        private void OnFinishChapterResolve()
        {
            UnityEngine.Debug.Log("OnFinishChapterResolve");
            // Reads _currentChapter when the save resolves, not the chapter that finished.
            ShowChapterEndPopupWithSound(_currentChapter);
        }

        private void OnFinishChapterReject(Exception ex)
        {
            UnityEngine.Debug.LogError("OnFinishChapterReject:" + ex.Message);
            // When the finish cannot be saved, the end popup is skipped and a next-chapter request
            // is raised with null.
            this.OnStartNextChapterRequested(null);
        }

        private void CoreUIController_LastScreenHidden(string windowID)
        {
            // Only closing the shop screen while a chapter end is active brings the end popup
            // back.
            if (windowID == "Screens.Shop" && _isChapterEndActive && _currentChapter != null)
            {
                this.ShowChapterEndPopupWithSound(_currentChapter);
            }
        }

        #endregion
    }
}
