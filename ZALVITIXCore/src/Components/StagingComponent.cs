/*
 * Staging component built from a list of asset instances. It exposes the asset IDs those instances
 * need and maps an instance ID back to its asset ID.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using System.Collections.Generic;
using System.Linq;

namespace ZALVITIX.Core.Components
{
    public class StagingComponent : IStagingComponent
    {
        readonly List<AssetInstanceData> _requiredAssetInstances;

        /// <summary>
        /// Projected from the list on each enumeration; an asset used by two instances is listed
        /// twice.
        /// </summary>
        public IEnumerable<string> RequiredAssetIDs { get { return _requiredAssetInstances.Select(a => a.AssetID); } }

        public string ID { get; private set; }

        public StagingComponent(string id, List<AssetInstanceData> requiredAssetInstances)
        {
            ID = id;
            _requiredAssetInstances = requiredAssetInstances;
        }

        public string GetAssetIdForInstance(string assetInstanceID)
        {
            return _requiredAssetInstances.FirstOrDefault(a => a.AssetInstanceID == assetInstanceID).AssetID;
        }
    }
}
