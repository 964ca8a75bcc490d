namespace ZALVITIX.Core {
    /// <summary>
    /// Must be implemented by any object that can be played (like a timer or animation).
    /// Only APIs can be implemented by this, that are usable through a module or any
    /// part of it.
    /// </summary>
    public interface IPlayable {
        /// <summary>
        /// Play the object (may also include setup if the object is not playable yet; 
        /// it may be paused as well - it will continue from where it was left off in this case)
        /// </summary>
        void Play();
    }
}
