/*
 * Writes a key marker under type "key" with its id and value, and adds the title key only when the
 * title is non-empty.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class KeyMarkerJsonSerializer : BaseJsonSerializer<KeyMarker>
	{
		protected override void WriteJson(KeyMarker instance, JObject json, IJsonWriter jsonWriter = null)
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

		private const string JsonType = "key";
	}
}
