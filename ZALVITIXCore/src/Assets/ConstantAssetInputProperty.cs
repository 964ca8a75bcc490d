/*
 * Asset input property whose asset ID is fixed at construction; this class never raises
 * AssetInputChanged.
 */
namespace ZALVITIX.Core.Assets
{
    public class ConstantAssetInputProperty : BaseAssetInputProperty
    {
        private string _assetID;

        public override string AssetID => _assetID;
        public ConstantAssetInputProperty(string assetID, string id, string name, string capabilityID) : base(id, name, capabilityID)
        {
            _assetID = assetID;
        }
    }
}
