/*
 * Supplies an asset ID read from a marker object that a factory provides on first access. Once
 * found, the marker is kept, and its changes raise the base class's AssetInputChanged event. That
 * event carries no value, so listeners reread AssetID.
 */
using System;
using ZALVITIX.Core.Framework;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class AssetMarkerInputProperty : BaseAssetInputProperty
    {
        private readonly Func<AssetIdMarker> _getAssetIdMarker;
        private AssetIdMarker _assetIdMarker;

        public override string AssetID { get { return GetAssetID(); } }

        public AssetMarkerInputProperty(
            Func<AssetIdMarker> getAssetIdMarker,
            string id,
            string name,
            string capabilityID) : base(id, name, capabilityID)
        {
            _getAssetIdMarker = getAssetIdMarker;
        }

        private string GetAssetID()
        {
            // The factory is called again on every read until it returns a marker, so a marker
            // that appears later is still picked up. A found marker is subscribed only once,
            // because this branch is skipped afterwards.
            if (_assetIdMarker == null)
            {
                InitializeMarker();
            }

            if (_assetIdMarker != null)
            {
                return _assetIdMarker.Value;
            }
            else
            {
                Debug.LogError(String.Format("Null {0} in {1}", typeof(AssetIdMarker), GetType()));
                return null;
            }
        }

        private void InitializeMarker()
        {
            _assetIdMarker = _getAssetIdMarker();
            if (_assetIdMarker != null)
            {
                _assetIdMarker.ValueChanged += AssetIdMarker_ValueChanged;
            }
        }

        private void AssetIdMarker_ValueChanged(string assetID)
        {
            OnAssetInputChanged();
        }
    }
}
