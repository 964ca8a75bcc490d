/*
 * Delivers the asset instance for an asset ID through a promise.
 */
namespace ZALVITIX.Core.Assets {

    using RSG;

    public interface IAssetInstanceSource {

        IPromise<IAssetInstance> GetInstanceAsync(string assetID);
    }
}
