/*
 * Shared steps for asset representation deserializers. FromJson reads the id and name, then the
 * "body" of the first component for the contentId, the asset properties and the package ID. It
 * looks that package up in the repository and hands everything to the subclass's
 * CreateAssetRepresentation.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public abstract class BaseAssetRepresentationJsonDeserializer : IJsonDeserializer<IAssetRepresentation>
    {
        protected IJsonDeserializer<IAssetProperty> _assetPropertyDeserializer;
        protected AssetPackageRepository _assetPackageRepository;

        protected BaseAssetRepresentationJsonDeserializer(IJsonDeserializer<IAssetProperty> assetPropertyDeserializer,
                                                          AssetPackageRepository assetPackageRepository)
        {
            _assetPropertyDeserializer = assetPropertyDeserializer;
            _assetPackageRepository = assetPackageRepository;
        }

        public virtual IAssetRepresentation FromJson(JToken json)
        {
            string assetID = json.Value<string>("id");
            string name = json.Value<string>("name");

            JArray componentJsons = json.Value<JArray>("components");
            // Only the first element of "components" is read, and indexing it requires at least
            // one component.
            JToken assetRepresentationComponent = componentJsons[0];
            JObject bodyJson = assetRepresentationComponent.Value<JObject>("body");
            string contentID = bodyJson.Value<string>("contentId");

            IEnumerable<IAssetProperty> assetProperties = ReadAssetPropertiesFromBodyJson(bodyJson);

            IAssetPackage assetPackage = null;
            string assetPackageID = bodyJson.Value<string>("assetPackageId");
            // An ID that is not in the repository leaves assetPackage null, so every subclass must
            // accept a null package.
            if (_assetPackageRepository.HasAssetPackage(assetPackageID))
            {
                assetPackage = _assetPackageRepository.GetAssetPackage(assetPackageID);
            }

            return CreateAssetRepresentation(assetID, contentID, name, bodyJson, assetProperties, assetPackage);
        }

        protected virtual IEnumerable<IAssetProperty> ReadAssetPropertiesFromBodyJson(JToken bodyJson)
        {
            List<IAssetProperty> assetProperties = new List<IAssetProperty>();
            JArray assetPropertyJsons = bodyJson.Value<JArray>("assetProperties");
            // "assetProperties" is optional: without it the list stays empty.
            if (assetPropertyJsons != null)
            {
                foreach (JToken assetPropertyJson in assetPropertyJsons)
                {
                    IAssetProperty assetProperty = _assetPropertyDeserializer.FromJson(assetPropertyJson);
                    // Properties that deserialize to null are dropped, so the list can be shorter
                    // than the JSON array; for example, three entries with one null result give
                    // two properties.
                    if (assetProperty != null) assetProperties.Add(assetProperty);
                }
            }
            return assetProperties;
        }

        protected abstract IAssetRepresentation CreateAssetRepresentation(
            string assetID, string contentID, string name, JToken bodyJson, IEnumerable<IAssetProperty> assetProperties, IAssetPackage assetPackage = null);
    }
}
