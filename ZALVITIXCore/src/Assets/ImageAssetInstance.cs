/*
 * Holds a Sprite as an asset instance, with its ID, name and properties filled in by InitAsync,
 * which completes immediately. UpdateAssetProperties replaces the property list. UsageTracker
 * always returns null, so no usage tracking is provided.
 */
using RSG;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class ImageAssetInstance : IImageAssetInstance
    {
        public string AssetID { get; private set; }
        public string Name { get; private set; }

        public bool IsActive { get; set; }

        public Sprite Sprite { get; private set; }
        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }

        public IAssetUsageTracker UsageTracker => null;

        /// <summary>
        /// The sprite is fixed at construction, and InitAsync supplies only the identity and
        /// properties.
        /// </summary>
        public ImageAssetInstance(Sprite sprite)
        {
            Sprite = sprite;
        }

        public IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            AssetProperties = assetProperties;

            return Promise.Resolved();
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties = assetProperties;
        }
    }
}
