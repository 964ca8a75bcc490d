/*
 * Turns a JSON asset property whose "input" object names either a fixed asset ID or a marker ID
 * into an input-based IAssetProperty. FromJson reads id, name, capabilityId and the input's type
 * and value, then dispatches on the type to one of two private builders. The marker builder does
 * not look the marker up straight away: it wraps the injected lookup in a closure that runs only
 * when the resulting property invokes it.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.GraphicNovel.IO
{
    /// <summary>
    /// Deserialize a JSON representation to a more complex, input-based
    /// <see cref="IAssetProperty"/>
    /// </summary>
    public class AssetInputPropertyJsonDeserializer :
        IJsonDeserializer<IAssetProperty>
    {
        /// <summary>
        /// Lookup from marker ID to marker, captured by every closure built for marker-based
        /// inputs.
        /// </summary>
        private Func<string, IMarker> _getMarker;

        public AssetInputPropertyJsonDeserializer(Func<string, IMarker> getMarker)
        {
            _getMarker = getMarker;
        }

        public IAssetProperty FromJson(JToken json)
        {
            var id = json.Value<string>("id");
            var name = json.Value<string>("name");
            string capabilityID = json.Value<string>("capabilityId");
            JObject inputJson = json.Value<JObject>("input");
            var inputType = inputJson.Value<string>("type");
            string inputValue = inputJson.Value<string>("value");

            // A missing or empty value is logged and the property is skipped by returning null
            // instead of throwing.
            if (string.IsNullOrEmpty(inputValue))
            {
                UnityEngine.Debug.LogWarningFormat(
                    "Empty input value for asset input property {0} in {1}", id, GetType());

                return null;
            }

            switch (inputType)
            {
                case "asset-id":
                    return CreateConstantAssetInputProperty(
                        inputValue, id, name, capabilityID);

                case "marker-id":
                    return CreateAssetMarkerInputProperty(
                        inputValue, id, name, capabilityID);
                    
                // Any other type string, including a missing one, makes the whole read throw.
                default:
                    throw new System.Exception(string.Format(
                        "Invalid {0} input type: {1}", typeof(IAssetProperty), inputType));
            }
        }

        private IAssetProperty CreateConstantAssetInputProperty(
            string assetID, string id, string name, string capabilityID)
        {
            return new ConstantAssetInputProperty(assetID, id, name, capabilityID);
        }

        private IAssetProperty CreateAssetMarkerInputProperty(
            string markerID, string id, string name, string capabilityID)
        {
            Func<AssetIdMarker> getAssetMarker = () =>
            {
                // The cast gives null when a marker is found but is not an AssetIdMarker.
                return _getMarker.Invoke(markerID) as AssetIdMarker;
            };
            
            return new AssetMarkerInputProperty(getAssetMarker, id, name, capabilityID);
        }
    }
}
