namespace ZALVITIX.Core {
    using RSG;

    /// <summary>
    /// Interface for uninitializable objects
    /// </summary>
    public interface IUninitializable {
        /// <summary>
        /// Uninitializes this instance.
        /// </summary>
        IPromise UninitializeAsync();
    }
}
