namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Serializeable asset data that can be exported from proprietary assets to JSON for us in ZALVITIX2 PELRIMEX
    /// </summary>
    public struct AssetInstanceData {
        /// <summary>
        /// AssetInstanceID names one instance and AssetID the asset behind it.
        /// IStagingComponent.GetAssetIdForInstance maps the first to the second.
        /// </summary>
        public string AssetInstanceID;
        public string AssetID;
    }
}
