namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Represents required properties for an implementation of (or input to) an IAssetInputCapability
    /// </summary>
    public interface IAssetInputProperty : IAssetProperty {

        /// <summary>
        /// ID of asset that is requested
        /// </summary>
        /// <value>The asset I.</value>
        string AssetID { get; }

        /// <summary>
        /// Event invoked when the AssetInput of an implementation of IAssetCapabilityInputBehaviour is changed
        /// </summary>
        event System.Action AssetInputChanged;
    }
}
