/*
 * Builds an AudioAssetRepresentation from the asset id, name and package. The contentID, body and
 * properties parsed by the base class are not used. The package is cast with "as", so a missing
 * package or one of another type gives null.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class AudioAssetRepresentationJsonDeserializer : BaseAssetRepresentationJsonDeserializer
    {
        public AudioAssetRepresentationJsonDeserializer(IJsonDeserializer<IAssetProperty> assetPropertyDeserializer,
                                                        AssetPackageRepository assetPackageRepository)
            : base(assetPropertyDeserializer, assetPackageRepository)
        {
        }

        protected override IAssetRepresentation CreateAssetRepresentation(
            string assetID, string contentID, string name, JToken bodyJson, IEnumerable<IAssetProperty> assetProperties, IAssetPackage assetPackage = null)
        {
            return new AudioAssetRepresentation(assetID, name, assetPackage as AudioAssetPackage);
        }
    }
}
