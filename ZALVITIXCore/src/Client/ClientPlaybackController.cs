/*
 * Derives a single enabled or paused playback state from a set of blockers: playback is enabled
 * only while no registered blocker reports IsBlockingPlayback. Every blocker status change
 * re-evaluates all blockers. The pause or resume event fires only when the combined state actually
 * flips.
 */
using System;
using System.Collections.Generic;

namespace ZALVITIX.Core.Client
{
    public class ClientPlaybackController : IPlaybackController
    {
        List<IPlaybackBlocker> _playbackBlockers;

        bool _isPlaybackEnabled;
        public bool IsPlaybackEnabled { get { return _isPlaybackEnabled; } }

        public event Action PausePlaybackEvent;
        public event Action ResumePlaybackEvent;

        public ClientPlaybackController()
        {
            _playbackBlockers = new List<IPlaybackBlocker>();
            // With no blockers the state evaluates to enabled. Because _isPlaybackEnabled starts
            // false, this flips it and raises ResumePlaybackEvent, but no handlers can be attached
            // yet, so nothing is notified.
            OnBlockerChangedStatus();
        }

        /// <summary>
        /// Adds a playback blocker.
        /// </summary>
        /// <param name="blocker">Blocker.</param>
        public void AddPlaybackBlocker(IPlaybackBlocker blocker)
        {
            // Adding a blocker does not re-evaluate the state; a blocker that is already blocking
            // takes effect only on its next ChangeBlockingStatusEvent.
            if (!_playbackBlockers.Contains(blocker)) {
                _playbackBlockers.Add(blocker);
                blocker.ChangeBlockingStatusEvent += OnBlockerChangedStatus;
            }
        }

        private void OnBlockerChangedStatus()
        {
            bool shouldPlaybackBePaused = IsPlaybackBlocked();
            bool playbackShouldBeEnabled = !shouldPlaybackBePaused;
            if (playbackShouldBeEnabled != _isPlaybackEnabled) {
                OnChangePlaybackStatus(playbackShouldBeEnabled);
            }
        }

        private void OnChangePlaybackStatus(bool isEnabled)
        {
            _isPlaybackEnabled = isEnabled;
            if (isEnabled) {
                OnResumePlayback();
            } else {
                OnPausePlayback();
            }
        }

        private void OnPausePlayback()
        {
            if (PausePlaybackEvent != null) {
                PausePlaybackEvent();
            }
        }

        private void OnResumePlayback()
        {
            if (ResumePlaybackEvent != null) {
                ResumePlaybackEvent();
            }
        }

        /// <summary>
        /// Stops at the first blocking entry, since one blocker is enough to pause playback.
        /// </summary>
        private bool IsPlaybackBlocked()
        {
            foreach (var blocker in _playbackBlockers) {
                if (blocker.IsBlockingPlayback) {
                    return true;
                }
            }
            return false;
        }
    }
}
