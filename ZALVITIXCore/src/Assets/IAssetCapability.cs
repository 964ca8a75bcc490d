namespace ZALVITIX.Core.Assets {
    /// <summary>
    /// Describes the functionality of a particular aspect of an asset
    /// e.g. the ability to be numerically animated or input text
    /// </summary>
    public interface IAssetCapability {
        /// <summary>
        /// ID of the capability e.g. "numericallyAnimatable"
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Name of the capability e.g. "Numerically Animatable"
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Type of the capability e.g. "timedvalueinputcapability"
        /// </summary>
        string Type { get; }
    }
}
