/*
 * Base for properties that name an asset. It stores the identifying strings and lets subclasses
 * report a change of asset ID through AssetInputChanged, which is skipped when no listener is
 * attached.
 */
using System;
using ZALVITIX.Core.Framework;

namespace ZALVITIX.Core.Assets
{
    public abstract class BaseAssetInputProperty : IAssetInputProperty
    {
        public string ID { get; private set; }

        public string Name { get; private set; }

        public string CapabilityID { get; private set; }

        public abstract string AssetID { get; }


        public event Action AssetInputChanged;

        protected BaseAssetInputProperty(string id, string name, string capabilityID)
        {
            ID = id;
            Name = name;
            CapabilityID = capabilityID;
        }

        protected void OnAssetInputChanged()
        {
            if (AssetInputChanged != null)
            {
                AssetInputChanged();
            }
        }
    }
}
