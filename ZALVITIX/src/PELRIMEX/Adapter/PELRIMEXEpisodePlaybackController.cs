/*
 * Drives one episode at a time through loading and playback. A load first stops and unloads
 * everything, fetches the episode from the episode source, and then runs a promise chain:
 * initialize, download the assets needed up front, prepare staging, restore save state or marker
 * values, raise EpisodeLoadFinished and start background downloads, and finally play.
 * SetEpisodeDownloader must be called before a load, because the download step rejects without it.
 * One Stopwatch is shared by the steps for elapsed-time logging. Playback events from the current
 * episode are forwarded as this controller's own events.
 */
using System;
using System.Diagnostics;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.SaveState;
using RSG;
using UnityEngine;

namespace PELRIMEX.Adapter
{ 
    public class PELRIMEXEpisodePlaybackController
    {
        /// <summary>
        /// Can be swapped later through SetEpisodeSource; only LoadAndPlayEpisodeAsync reads it.
        /// </summary>
        private IEpisodeSource _episodeSource;
        private readonly AssetPackageRepository _assetPackageRepository;
        private readonly AssetManager _assetManager;
        private readonly StagingManager _stagingManager;
        /// <summary>
        /// Restarted per load in InitAndPlayEpisodeAsync and stopped in PlayEpisode. Each logged
        /// time is cumulative since that restart, not the length of one step.
        /// </summary>
        private Stopwatch sw = new Stopwatch();

        private PELRIMEXEpisodeDownloader _episodeDownloader;

        public PELRIMEXEpisodePlaybackController(IEpisodeSource episodeSource, AssetPackageRepository assetPackageRepository,
            AssetManager assetManager, StagingManager stagingManager)
        {
            _episodeSource = episodeSource;
            _assetPackageRepository = assetPackageRepository;
            _assetManager = assetManager;
            _stagingManager = stagingManager;
        }

        public event Action<string> EpisodeLoadStarted;
        public event Action<IEpisode> EpisodeLoadFinished;
        public event Action<IEpisode> EpisodePlaybackStarted;
        public event Action<IEpisode> EpisodePlaybackFinished;

        /// <summary>
        /// The currently loaded and played episode.
        /// </summary>
        public IEpisode CurrentEpisode { get; private set; }

        public void SetEpisodeSource(IEpisodeSource episodeSource)
        {
            _episodeSource = episodeSource;
        }

        /// <summary>
        /// A null downloader is logged but still stored; the steps that use it check for null
        /// themselves.
        /// </summary>
        public void SetEpisodeDownloader(PELRIMEXEpisodeDownloader downloader)
        {
            if (downloader == null)
            {
                UnityEngine.Debug.LogError("SetEpisodeDownloader -> downloader is null.");
            }
            _episodeDownloader = downloader;
        }

        /// <summary>
        /// Load the episode with given id.
        /// </summary>
        public IPromise LoadAndPlayEpisodeAsync(string episodeID, EpisodeSaveState saveState = null, System.Collections.Generic.IEnumerable<IMarker> initialMarkerValues = null)
        {
            // Unloading happens before the ID check, so even an empty ID tears down the current
            // episode and raises EpisodeLoadStarted before the promise is rejected.
            StopAndUnload();

            if(EpisodeLoadStarted != null)
            {
                EpisodeLoadStarted(episodeID);
            }

            if (string.IsNullOrEmpty(episodeID))
            {
                return Promise.Rejected(new Exception(string.Format("Empty episode ID in {0}.{1}()", GetType(), "LoadAndPlayEpisodeAsync")));
            }

            // A rejection from the source or from any later step rejects the returned promise.
            return _episodeSource.LoadEpisodeAsync(episodeID)
                .Then((episode) => InitAndPlayEpisodeAsync(episode, saveState, initialMarkerValues));
        }

        /// <summary>
        /// Runs in the background: the promise is not returned, so loading finishes and playback
        /// starts without waiting for it. All remaining assets are downloaded first, then
        /// PrepareRemaindAssets runs, then the other assets are fetched. A non-PELRIMEX episode
        /// casts to null, so the prepare call is skipped through ?., while the downloader calls
        /// receive null.
        /// </summary>
        private void ContinueDownloadAssetPackages(IEpisode episode)
        {
            if (_episodeDownloader == null)
            {
                UnityEngine.Debug.LogError("ContinueDownloadAssetPackages -> episodeDownloader is null.");
                return;
            }

            PELRIMEXEpisode pelrimexEpisode = episode as PELRIMEXEpisode;
            _episodeDownloader.DownloadAllAssetsAsync(pelrimexEpisode)
                .Then(() => pelrimexEpisode?.PrepareRemaindAssets())
                .Done(() => _episodeDownloader.DownloadOtherAssetsAsync(pelrimexEpisode));
        }

        /// <summary>
        /// StopAndUnload calls this on every load, so with no downloader set each load logs this
        /// error.
        /// </summary>
        private void StopAllDownloadTasks()
        {
            if (_episodeDownloader == null)
            {
                UnityEngine.Debug.LogError("StopAllDownload -> episodeDownloader is null.");
                return;
            }
            _episodeDownloader.StopAllDownloadTasks();
        }

        /// <summary>
        /// Logs at entry, labelled with the step that just finished. A save state takes precedence
        /// over initial marker values; if both are null, nothing is restored.
        /// </summary>
        private void RestoreFromSaveStateOrMarkerValues(IEpisode episode, EpisodeSaveState saveState = null,
            System.Collections.Generic.IEnumerable<IMarker> initialMarkerValues = null)
        {
            UnityEngine.Debug.LogFormat(">>> PrepareStaging ElapseTime:{0} ms <<<", sw.ElapsedMilliseconds);

            if (saveState != null)
            {
                episode.RestoreFromSaveState(saveState);
            }
            else if (initialMarkerValues != null)
            {
                episode.GameState.CopyMarkerValues(initialMarkerValues);
            }
        }

        private void SetCurrentStaging(IStaging staging)
        {
            _stagingManager.CurrentStaging = staging;
        }

        /// <summary>
        /// Listeners are attached before Play so the controller is already subscribed when playback
        /// begins.
        /// </summary>
        private void PlayEpisode(IEpisode episode)
        {
            UnityEngine.Debug.LogFormat(">>> OnEpisodeLoadFinished ElapseTime:{0} ms <<<", sw.ElapsedMilliseconds);

            sw.Stop();
            
            AddEpisodeListener(episode);
            episode.Play();
        }

        /// <summary>
        /// Pauses, resets playback and unsubscribes. It does not reset the staging; StopAndUnload
        /// does that separately.
        /// </summary>
        private void StopEpisode(IEpisode episode)
        {
            episode.Pause();
            episode.ResetPlayback();
            RemoveEpisodeListener(episode);
        }

        private void AddEpisodeListener(IEpisode episode)
        {
            episode.PlaybackStarted += OnEpisodePlaybackStarted;
            // A resume is reported through the same EpisodePlaybackStarted event as a first start.
            episode.PlaybackResumed += OnEpisodePlaybackStarted;
            episode.PlaybackFinished += OnEpisodePlaybackFinished;
        }

        private void RemoveEpisodeListener(IEpisode episode)
        {
            episode.PlaybackStarted -= OnEpisodePlaybackStarted;
            episode.PlaybackResumed -= OnEpisodePlaybackStarted;
            episode.PlaybackFinished -= OnEpisodePlaybackFinished;
        }

        private void OnEpisodePlaybackStarted(IEpisode episode)
        {
            if (EpisodePlaybackStarted != null)
            {
                EpisodePlaybackStarted(episode);
            }
        }

        private void OnEpisodePlaybackFinished(IEpisode episode)
        {
            if (EpisodePlaybackFinished != null)
            {
                EpisodePlaybackFinished(episode);
            }
        }

        /// <summary>
        /// Subscribers are notified first, and the background downloads start afterwards.
        /// </summary>
        private void OnEpisodeLoadFinished(IEpisode episode)
        {
            UnityEngine.Debug.LogFormat(">>> RestoreFromSaveStateOrMarkerValues ElapseTime:{0} ms <<<", sw.ElapsedMilliseconds);

            if (EpisodeLoadFinished != null)
            {
                EpisodeLoadFinished(episode);
            }

            ContinueDownloadAssetPackages(episode);
        }

        /// <summary>
        /// Stop any current episode and unload all loaded assets
        /// </summary>
        public void StopAndUnload()
        {
            // Downloads are stopped first, then the current episode is stopped and its staging
            // reset. After that the package repository and asset manager are cleared even when no
            // episode was loaded.
            StopAllDownloadTasks();
            if (CurrentEpisode != null)
            {
                StopEpisode(CurrentEpisode);
                CurrentEpisode.ResetStaging();
                CurrentEpisode = null;
            }
            _assetPackageRepository.UnloadAll();
            _assetManager.Reset();
        }

        /// <summary>
        /// Returns false and logs if nothing is loaded or the ID does not match the current
        /// episode. Otherwise it replays the already loaded episode without reloading assets or
        /// staging, and copies marker values only when some are given.
        /// </summary>
        public bool RestartEpisode(string episodeID, System.Collections.Generic.IEnumerable<IMarker> initialMarkerValues = null)
        {
            if (CurrentEpisode == null || string.IsNullOrEmpty(episodeID) || CurrentEpisode.ID != episodeID)
            {
                UnityEngine.Debug.LogError(string.Format("Requested episode {0} does not match currently loaded episode {1} in {2}.{3}()", episodeID, CurrentEpisode, GetType(), "RestartEpisode"));
                return false;
            }

            StopEpisode(CurrentEpisode);

            if (initialMarkerValues != null)
            {
                CurrentEpisode.GameState.CopyMarkerValues(initialMarkerValues);
            }

            PlayEpisode(CurrentEpisode);
            return true;
        }

        /// <summary>
        /// Each step starts only after the previous promise resolves, and a rejection skips every
        /// later step, including playback.
        /// </summary>
        private IPromise InitAndPlayEpisodeAsync(IEpisode episode, EpisodeSaveState saveState = null,
            System.Collections.Generic.IEnumerable<IMarker> initialMarkerValues = null)
        {
            sw.Restart();
            return InitEpisodeAsync(episode, saveState)
                .Then(() => DownloadParticalAssetPackages(episode))
                .Then(() => PrepareStaging(episode as PELRIMEXEpisode))
                .Then(() => RestoreFromSaveStateOrMarkerValues(episode, saveState, initialMarkerValues))
                .Then(() => OnEpisodeLoadFinished(episode))
                .Then(() => PlayEpisode(episode));
        }

        private IPromise InitEpisodeAsync(IEpisode episode, EpisodeSaveState saveState = null)
        {
            // CurrentEpisode is replaced before initialization completes, so it already points at
            // the new episode while the rest of the chain is still running.
            if (CurrentEpisode != null)
            {
                StopEpisode(CurrentEpisode);
            }

            CurrentEpisode = episode;
            SetCurrentStaging(episode.Staging);

            // With a save state, the PELRIMEX episode starts from the saved node; otherwise it
            // gets an empty string. Other episode types use the parameterless InitializeAsync and
            // ignore the saved node here.
            var initialNodeID = (saveState != null) ? saveState.CurrentNodeID : string.Empty;
            var pelrimexEpisode = episode as PELRIMEXEpisode;
            if (pelrimexEpisode != null)
                return pelrimexEpisode.InitializeAsync(initialNodeID);

            return episode.InitializeAsync();
        }

        /// <summary>
        /// A missing downloader rejects the chain here, before staging is prepared or playback
        /// starts.
        /// </summary>
        private IPromise DownloadParticalAssetPackages(IEpisode episode)
        {
            UnityEngine.Debug.LogFormat(">>> InitEpisodeAsync ElapseTime:{0} ms <<<", sw.ElapsedMilliseconds);

            if (_episodeDownloader == null)
            {
                return Promise.Rejected(new Exception("DownloadParticalAssetPackages -> episodeDownloader is null."));
            }

            return _episodeDownloader.DownloadPrepareAssetsAsync(episode as PELRIMEXEpisode);
        }

        private IPromise PrepareStaging(PELRIMEXEpisode episode)
        {
            UnityEngine.Debug.LogFormat(">>> DownloadParticalAssetPackages ElapseTime:{0} ms <<<", sw.ElapsedMilliseconds);

            // Episodes that are not PELRIMEXEpisode have no staging preparation step and resolve at
            // once.
            if (episode != null)
            {
                // Logs at entry labelled with the previous step, then returns the episode's own
                // staging preparation promise.
                return episode.PrepareStaging();
            }

            return Promise.Resolved();
        }
    }
}
