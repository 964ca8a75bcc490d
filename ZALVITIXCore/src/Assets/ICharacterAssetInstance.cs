namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Instance of a character asset
    /// </summary>
    public interface ICharacterAssetInstance : IAssetInstance {
        /// <summary>
        /// indicate whether to play user animation instead of statistical animation
        /// </summary>
        bool IsPlayer {
            // Settable per instance, so the same character asset can be switched between the two
            // animation modes.
            get;
            set;
        }
    }
}
