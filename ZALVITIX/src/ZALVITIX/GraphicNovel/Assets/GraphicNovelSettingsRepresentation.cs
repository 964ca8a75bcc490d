/*
 * Represents episode settings as an asset that has properties but never has an instance.
 * Initialization always succeeds at once, instantiation always rejects, and no instance type is
 * reported. The player character ID is read from the settings' own properties each time it is
 * requested, so it follows UpdateAssetProperties.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Episodes;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class GraphicNovelSettingsRepresentation : IAssetRepresentation, IEpisodeSettings
    {
        #region IAssetRepresentation implementation

        public string AssetID { get; private set; }
        public string Name { get; private set; }
        public IBaseContainer<IAssetProperty> AssetProperties { get; private set; }
        public bool IsInitialized { get { return true; } }

        public string PlayerCharacterID
        {
            get
            {
                // Returns the AssetID of the first property that is an IAssetInputProperty, in the
                // container's order; any later input properties are ignored.
                foreach (var property in AssetProperties)
                {
                    var inputProperty = property as IAssetInputProperty;

                    if (inputProperty != null)
                    {
                        return inputProperty.AssetID;
                    }
                }
                
                // With no input property, every read logs an error and returns null.
                Debug.LogError($"{GetType()} could not find an asset input property for {"PlayerCharacterID"}");
                return null;
            }
        }

        public GraphicNovelSettingsRepresentation(String assetID, String name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            AssetProperties = new BaseContainer<IAssetProperty>(assetProperties);
        }

        public IPromise InitializeAsync()
        {
            return Promise.Resolved();
        }

        public IPromise<IAssetInstance> GetAssetInstanceAsync()
        {
            return Promise<IAssetInstance>.Rejected(new Exception($"{GetType()} does not support asset instantiation"));
        }

        public Type GetAssetInstanceType()
        {
            return null;
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            // The container is cleared and refilled in place, so any holder of this
            // AssetProperties object sees the new set.
            AssetProperties.Clear();
            AssetProperties.AddRange(assetProperties);
        }

        #endregion
    }
}
