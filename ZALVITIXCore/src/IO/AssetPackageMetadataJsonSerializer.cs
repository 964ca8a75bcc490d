/*
 * Writes asset package metadata under type "asset-package-metadata" with its id, package type,
 * relative path and its timestamp turned into a round-trip time string.
 */
using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.IO
{
	public class AssetPackageMetadataJsonSerializer : BaseJsonSerializer<AssetPackageMetadata>
	{
		protected override string GetJsonType()
		{
			return "asset-package-metadata";
		}

		protected override void WriteJson(AssetPackageMetadata instance, JObject json, IJsonWriter jsonWriter = null)
		{
			json.Add("id", instance.ID);
			json.Add("packageType", instance.Type);
			json.Add("path", instance.RelativePath);
			json.Add("timestamp", instance.Timestamp.ToRoundtripTimeString());
		}
	}
}
