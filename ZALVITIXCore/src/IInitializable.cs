namespace ZALVITIX.Core {
    using RSG;

    /// <summary>
    /// Interface for initializable objects
    /// </summary>
    public interface IInitializable {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        IPromise InitializeAsync();
    }
}
