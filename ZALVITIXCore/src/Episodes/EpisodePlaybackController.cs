/*
 * Loads episodes through an IEpisodeSource and runs their playback, one current episode at a time.
 * LoadAndPlayEpisodeAsync first stops the current episode and unloads all assets. It then loads
 * the new episode and, in order, initializes it, restores its saved or initial state, raises
 * EpisodeLoadFinished and plays it. The episode's playback events are subscribed while it plays
 * and unsubscribed when it is stopped, and they are forwarded as this controller's own events. The
 * staging manager is pointed at the current episode's staging before that staging is initialized.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.SaveState;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Episodes
{
    /// <summary>
    /// Controls episode playback by managing the loading of episodes through a given IEpisodeSource and then handles playback for that episode.
    /// </summary>
    public class EpisodePlaybackController
    {
        public event Action<string> EpisodeLoadStarted;
        public event Action<IEpisode> EpisodeLoadFinished;
        public event Action<IEpisode> EpisodePlaybackStarted;
        public event Action<IEpisode> EpisodePlaybackFinished;
        
        public IEpisode CurrentEpisode { get; private set; }

        /// <summary>
        /// Not readonly: SetEpisodeSource replaces it, and later loads use the new source while
        /// CurrentEpisode is left as it is.
        /// </summary>
        private IEpisodeSource _episodeSource;

        private readonly AssetPackageRepository _assetPackageRepository;
        private readonly AssetManager _assetManager;
        private readonly StagingManager _stagingManager;

        public EpisodePlaybackController(
            IEpisodeSource episodeSource, 
            AssetPackageRepository assetPackageRepository, 
            AssetManager assetManager, 
            StagingManager stagingManager)
        {
            _episodeSource = episodeSource;
            _assetPackageRepository = assetPackageRepository;
            _assetManager = assetManager;
            _stagingManager = stagingManager;
        }

        public void SetEpisodeSource(IEpisodeSource episodeSource)
        {
            _episodeSource = episodeSource;
        }

        /// <summary>
        /// EpisodeLoadStarted fires before the ID check, so listeners see it even for an empty ID.
        /// An empty ID then gives a rejected promise rather than an exception.
        /// </summary>
        public IPromise LoadAndPlayEpisodeAsync(string episodeID, EpisodeSaveState saveState = null, IEnumerable<IMarker> initialMarkerValues = null)
        {
            StopAndUnload();
            
            EpisodeLoadStarted?.Invoke(episodeID);

            if (string.IsNullOrEmpty(episodeID))
            {
                return Promise.Rejected(new Exception(string.Format("Empty episode ID in {0}.{1}()", GetType(), nameof(LoadAndPlayEpisodeAsync))));
            }

            // If the source rejects, none of the later Then steps run and the rejection reaches
            // the caller.
            return _episodeSource.LoadEpisodeAsync(episodeID).Then(episode => InitAndPlayEpisodeAsync(episode, saveState, initialMarkerValues));
        }

        /// <summary>
        /// Asset packages and the asset manager are reset even when no episode is loaded.
        /// ResetStaging clears the episode's initialized flag, so a later load runs InitializeAsync
        /// fully again.
        /// </summary>
        public void StopAndUnload()
        {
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
        /// Replays the loaded episode from its start without reloading assets or reinitializing
        /// staging. It logs and returns false when nothing is loaded or the ID is empty or
        /// different.
        /// </summary>
        public bool RestartEpisode(string episodeID, IEnumerable<IMarker> initialMarkerValues = null)
        {
            if (CurrentEpisode == null || string.IsNullOrEmpty(episodeID) || CurrentEpisode.ID != episodeID)
            {
                Debug.LogError(string.Format("Requested episode {0} does not match currently loaded episode {1} in {2}.{3}()", episodeID, CurrentEpisode, GetType(), nameof(RestartEpisode)));
                return false;
            }

            StopEpisode(CurrentEpisode);

            // StopEpisode has already called ResetPlayback, so these values are copied after the
            // reset and are not cleared by it.
            if (initialMarkerValues != null)
            {
                CurrentEpisode.GameState.CopyMarkerValues(initialMarkerValues);
            }

            PlayEpisode(CurrentEpisode);

            return true;
        }

        private IPromise InitAndPlayEpisodeAsync(IEpisode episode, EpisodeSaveState saveState = null, IEnumerable<IMarker> initialMarkerValues = null)
        {
            // Play throws unless InitializeAsync has resolved, so the state restore,
            // EpisodeLoadFinished and Play each run only after the previous step succeeds.
            return InitEpisodeAsync(episode).Then(() => RestoreFromSaveStateOrMarkerValues(episode, saveState, initialMarkerValues)).Then(() => OnEpisodeLoadFinished(episode)).Then(() => PlayEpisode(episode));
        }

        private IPromise InitEpisodeAsync(IEpisode episode)
        {
            // Stops whichever episode is current when the load resolves, before replacing it.
            if (CurrentEpisode != null)
            {
                StopEpisode(CurrentEpisode);
            }

            CurrentEpisode = episode;
            // The staging manager points at this episode's staging before its initialization
            // starts.
            SetCurrentStaging(episode.Staging);
            return episode.InitializeAsync();
        }

        private void RestoreFromSaveStateOrMarkerValues(IEpisode episode, EpisodeSaveState saveState = null, IEnumerable<IMarker> initialMarkerValues = null)
        {
            // A save state takes precedence, and initial marker values are ignored when one is
            // given.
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

        private void PlayEpisode(IEpisode episode)
        {
            // Listeners are added here and removed in StopEpisode, so each play is paired with one
            // stop.
            AddEpisodeListener(episode);

            episode.Play();
        }

        private void StopEpisode(IEpisode episode)
        {
            episode.Pause();
            
            episode.ResetPlayback();
            
            RemoveEpisodeListener(episode);
        }

        private void AddEpisodeListener(IEpisode episode)
        {
            episode.PlaybackStarted += OnEpisodePlaybackStarted;
            // A resume from a save is reported through the same EpisodePlaybackStarted event as a
            // fresh start.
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

        private void OnEpisodeLoadFinished(IEpisode episode)
        {
            if (EpisodeLoadFinished != null)
            {
                EpisodeLoadFinished(episode);
            }
        }
    }
}
