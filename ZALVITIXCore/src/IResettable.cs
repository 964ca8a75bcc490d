namespace ZALVITIX.Core {
    /// <summary>
    /// Interface for resettable object types
    /// </summary>
    public interface IResettable {
        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();
    }
}
