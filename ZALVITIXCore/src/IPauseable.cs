namespace ZALVITIX.Core {
    /// <summary>
    /// Must be implemented by any object that can be paused (like a timer or animation).
    /// Only APIs can be implemented by this, that are usable through a module or any
    /// part of it.
    /// </summary>
    public interface IPauseable {
        /// <summary>
        /// Pause the object (may also include one-time-only cleanup if for some mystical reason the
        /// object cannot easily be recreated through Play() alone;
        /// also note that the object need not be paused when this is called as there may be calls of 
        /// Pause() that happen only once (e.g. in scenes of animation)
        /// </summary>
        void Pause();
    }
}
