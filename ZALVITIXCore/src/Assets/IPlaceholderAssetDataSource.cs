/*
 * Returns placeholder asset data selected by the requested asset instance type.
 */
namespace ZALVITIX.Core.Assets {
    public interface IPlaceholderAssetDataSource {
        PlaceholderAssetData GetPlaceholderAssetData<T>() where T : class, IAssetInstance;
    }
}
