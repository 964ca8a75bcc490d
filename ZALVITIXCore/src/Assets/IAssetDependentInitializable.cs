namespace ZALVITIX.Core.Assets
{
    using RSG;

    /// <summary>
    /// Separate from IInitializable.InitializeAsync. This variant receives the source that asset
    /// inputs are resolved from, and completion is reported by the promise.
    /// </summary>
    public interface IAssetDependentInitializable
    {
        /// <summary>
        /// Allow late binding of IAssetInput via setter injection.
        /// Not using constructor injection due to init order of Inputs and Representations
        /// a null argument may be used if an IAssetInstanceSource is not available
        /// nor required
        /// </summary>
        /// <param name="assetInstanceSource">Asset instance source.</param>
        IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource);
    }
}
