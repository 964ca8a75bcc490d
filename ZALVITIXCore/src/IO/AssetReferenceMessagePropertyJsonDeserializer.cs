/*
 * Builds a message property that points at an asset instance and carries a list of referenced
 * asset properties. The base FromJson reads type and usage. CreateMessageProperty then reads
 * "assetInstanceId" and turns each child of "referencedAssetProperties" into an ID/type pair
 * through CreateAssetProperty. The asset ID itself is not looked up here: a closure over the
 * injected lookup resolves it each time the property asks.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    public class AssetReferenceMessagePropertyJsonDeserializer : BaseMessagePropertyJsonDeserializer
    {
        /// <summary>
        /// Maps an asset instance ID to an asset ID; only the closure built in
        /// CreateMessageProperty calls it.
        /// </summary>
        readonly Func<string, string> _getAssetIdForInstanceId;

        public AssetReferenceMessagePropertyJsonDeserializer(Func<string, string> getAssetIdForInstanceId)
        {
            _getAssetIdForInstanceId = getAssetIdForInstanceId;
        }

        protected ReferencedAssetProperty CreateAssetProperty(JToken assetPropertyJson)
        {
            var assetProperty = new ReferencedAssetProperty
            {
                ID   = assetPropertyJson.Value<string>("id"),
                Type = assetPropertyJson.Value<string>("type")
            };
            return assetProperty;
        }

        protected override IMessageProperty CreateMessageProperty(string type, string usage, JToken messagePropertyJson)
        {
            string assetInstanceID = messagePropertyJson.Value<string>("assetInstanceId");
            // A blank ID only logs a warning, and the property is still built with that ID.
            if (string.IsNullOrWhiteSpace(assetInstanceID))
            {
                Debug.LogWarning("Empty asset ID in " + GetType().Name);
            }

            Func<string> getAssetIdFunc = () => _getAssetIdForInstanceId(assetInstanceID);

            JToken                jsonReferencedAssetProperties = messagePropertyJson.Value<JToken>("referencedAssetProperties");
            var                   referencedAssetProperties     = new List<ReferencedAssetProperty>();
            // "referencedAssetProperties" has to be present because Children is called on it; an
            // empty array gives an empty property array.
            foreach (var jsonReferencedAssetProperty in jsonReferencedAssetProperties.Children())
            {
                referencedAssetProperties.Add(CreateAssetProperty(jsonReferencedAssetProperty));
            }

            IMessageProperty messageProperty = new AssetReferenceMessageProperty(type, usage, getAssetIdFunc, referencedAssetProperties.ToArray());
            return           messageProperty;
        }
    }
}
