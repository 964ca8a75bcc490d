namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Implemented by in- and outputs of asset behaviours / asset capabilities
    /// and asset representations
    /// (defines a common type for transfer of meta and functional information)
    /// </summary>
    public interface IAssetProperty : IIDIdentified<string> {
        /// <summary>
        /// Name of the property
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// ID of the capability this property belongs to. It corresponds to IAssetCapability.ID.
        /// </summary>
        string CapabilityID {
            get;
        }


        /// <summary>
        /// Right now this interface might seem to add more complexity than it is worth. But as this object might
        /// either represent the value of an ouput of an asset capability, the input of an asset capability or might
        /// be forwarded by an IAssetInstance it makes much more sense to have a single transfer interface instead of 
        /// managing collections of all of these types
        /// 
        /// The specialization is left out here, because these properties have to be procesed by 
        /// an IAssetService anyway - this way no generics are required and access to this service
        /// can be made through IAssetInstance.AssetService
        /// </summary>
    }
}
