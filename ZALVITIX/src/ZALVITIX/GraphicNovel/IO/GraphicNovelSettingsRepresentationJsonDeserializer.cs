/*
 * Builds the settings asset representation from the asset ID, name and properties only. The
 * content ID, body JSON and asset package given to CreateAssetRepresentation are ignored, so no
 * loader or package is attached.
 */
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.IO
{
    /// <summary>
    /// Deserialize a JSON representation to an <see cref="IGraphicNovelSettings"/> asset
    /// representation
    /// </summary>
    public class GraphicNovelSettingsRepresentationJsonDeserializer :
        BaseAssetRepresentationJsonDeserializer
    {
        public GraphicNovelSettingsRepresentationJsonDeserializer(
            IJsonDeserializer<IAssetProperty> assetPropertyDeserializer,
            AssetPackageRepository assetPackageRepository)
            : base(assetPropertyDeserializer, assetPackageRepository)
        {
        }

        /// <summary>
        /// Returns the same shape of result whether or not an asset package was found.
        /// </summary>
        protected override IAssetRepresentation CreateAssetRepresentation(
            string assetID,
            string contentID,
            string name,
            JToken bodyJson,
            IEnumerable<IAssetProperty> assetProperties,
            IAssetPackage assetPackage = null)
        {
            return new GraphicNovelSettingsRepresentation(
                assetID,
                name,
                assetProperties
            );
        }
    }
}
