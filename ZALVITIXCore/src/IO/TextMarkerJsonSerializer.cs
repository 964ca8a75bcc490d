/*
 * Writes a text marker under type "text" with its id and value, and adds the title key only when
 * the title is non-empty.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class TextMarkerJsonSerializer : BaseJsonSerializer<TextMarker>
	{
		protected override void WriteJson(TextMarker instance, JObject json, IJsonWriter jsonWriter = null)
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

		private const string JsonType = "text";
	}
}
