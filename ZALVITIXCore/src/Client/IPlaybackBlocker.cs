namespace ZALVITIX.Core.Client {
    using System;

    /// <summary>
    /// Can block playback from continueing
    /// </summary>
    public interface IPlaybackBlocker {
        /// <summary>
        /// ChangeBlockingStatusEvent carries no value, so read IsBlockingPlayback again after it
        /// fires.
        /// </summary>
        bool IsBlockingPlayback { get; }
        event Action ChangeBlockingStatusEvent;
    }
}
