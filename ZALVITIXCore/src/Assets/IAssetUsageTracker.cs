namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Tracks number of users of an IAssetInstance to estimate whether it can be disposed unless needed
    /// </summary>
    public interface IAssetUsageTracker {
        /// <summary>
        /// Reflects the users added and not yet removed. Changes are reported through
        /// UsageStateChanged.
        /// </summary>
        bool IsInUse {
            get;
        }
        /// <summary>
        ///  Register an user of this asset instance
        /// </summary>
        /// <param name="user">User.</param>
        void AddUser(object user);

        /// <summary>
        ///  Remove an user of this asset instance
        /// </summary>
        /// <param name="user">User.</param>
        void RemoveUser(object user);

        /// <summary>
        /// Event when state changed
        /// </summary>
        event System.Action<IAssetInstance> UsageStateChanged;
    }
}
