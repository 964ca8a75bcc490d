/*
 * Writes an asset ID marker under type "asset" with its id and value, and adds the title only when
 * it is non-empty, so a missing title leaves no key.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class AssetIdMarkerJsonSerializer : BaseJsonSerializer<AssetIdMarker>
	{
		protected override void WriteJson(AssetIdMarker instance, JObject json, IJsonWriter jsonWriter = null)
		{
			json.Add("id", instance.ID);
			json.Add("value", instance.Value);

			if (!string.IsNullOrEmpty(instance.Title))
			{
				json.Add("title", instance.Title);
			}
		}

		protected override string GetJsonType()
		{
			return JsonType;
		}

		private const string JsonType = "asset";
	}
}
