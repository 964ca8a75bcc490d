/*
 * Writes an achievement marker into the JSON object that the base serializer has already tagged
 * with type "achievement". The id, value, title and both content IDs are always written, while the
 * image and unlock-node IDs appear only when they are non-empty.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class AchievementMarkerJsonSerializer : BaseJsonSerializer<AchievementMarker>
	{
		protected override void WriteJson(AchievementMarker instance, JObject json, IJsonWriter jsonWriter = null)
		{
			json.Add("id", instance.ID);
			json.Add("value", instance.Value);
			json.Add("title", instance.Title);
			json.Add("titleContentId", instance.TitleContentID);
			json.Add("descriptionContentId", instance.DescriptionContentID);

			if (!string.IsNullOrEmpty(instance.ImageID))
			{
				json.Add("imageId", instance.ImageID);
			}

			if (!string.IsNullOrEmpty(instance.UnlockedAtNodeID))
			{
				json.Add("unlockedAtNodeId", instance.UnlockedAtNodeID);
			}
		}

		protected override string GetJsonType()
		{
			return JsonType;
		}

		private const string JsonType = "achievement";
	}
}
