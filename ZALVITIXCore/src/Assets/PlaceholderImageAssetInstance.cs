/*
 * Placeholder image asset backed by a sprite set in the inspector, holding only the identification
 * and properties it is given. InitAsync stores its arguments and resolves at once, since there is
 * nothing to load. It never reports itself active and has no usage tracker.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using UnityEngine;

#pragma warning disable 0649

namespace ZALVITIX.Core.Assets {
    [CreateAssetMenu(fileName = "PlaceholderImageAssetInstance", menuName = "Gamebook/Placeholder Image Asset Instance")]
    public class PlaceholderImageAssetInstance : ScriptableObject, IImageAssetInstance {
        [SerializeField]
        Sprite _sprite;

        public Sprite Sprite => _sprite;

        public string ID { get; set; }
        
        public string AssetID { get; set; }

        public string Name { get; set; }

        public bool IsActive => false;

        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }
        /// <summary>
        /// Because this is null, Staging does not subscribe to usage changes for this instance.
        /// </summary>
        public IAssetUsageTracker UsageTracker => null;

        public RSG.IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties) {
            AssetID = assetID;
            Name = name;
            AssetProperties = assetProperties;
            return RSG.Promise.Resolved();
        }
        
        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties) {
            AssetProperties = assetProperties;
        }
    }
}
