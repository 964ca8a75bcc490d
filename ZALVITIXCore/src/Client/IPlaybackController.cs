/*
 * Exposes whether playback is enabled, plus events for pausing and resuming.
 */
namespace ZALVITIX.Core.Client {
    using System;

    public interface IPlaybackController {
        bool IsPlaybackEnabled { get; }
        event Action PausePlaybackEvent;
        event Action ResumePlaybackEvent;
    }
}
