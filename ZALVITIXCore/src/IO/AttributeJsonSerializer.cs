/*
 * Writes an attribute under type "attribute" with its id, its current value and its minimum and
 * maximum bounds, and adds the title key only when the title is non-empty.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class AttributeJsonSerializer : BaseJsonSerializer<Attribute>
	{
		protected override void WriteJson(Attribute instance, JObject json, IJsonWriter jsonWriter = null)
		{
			json.Add("id", instance.ID);
			json.Add("value", instance.Value);
			json.Add("minValue", instance.MinValue);
			json.Add("maxValue", instance.MaxValue);

			if (!string.IsNullOrEmpty(instance.Title))
			{
				json.Add("title", instance.Title);
			}
		}

		protected override string GetJsonType()
		{
			return JsonType;
		}

		private const string JsonType = "attribute";
	}
}
