/*
 * Writes an episode save state under type "episode-save-state". The two IDs are written directly,
 * and the component states, markers and asset states become arrays. Each item in those arrays goes
 * through the supplied writer, which picks a serializer by the item's runtime type.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class EpisodeSaveStateJsonSerializer : BaseJsonSerializer<SaveState.EpisodeSaveState>
	{
		protected override string GetJsonType()
		{
			return "episode-save-state";
		}

		protected override void WriteJson(SaveState.EpisodeSaveState instance, JObject json, IJsonWriter jsonWriter = null)
		{
			json.Add("savedEntityId", instance.SavedEntityID);
			json.Add("currentNodeId", instance.CurrentNodeID);

			var serializedComponentSaveStates = new JArray();
			foreach (var saveState in instance.CurrentComponentSaveStates)
			{
				// jsonWriter must be non-null here despite its default value, because every nested
				// item is handed to it.
				serializedComponentSaveStates.Add(jsonWriter.ToJson(saveState));
			}

			json.Add("currentComponentSaveStates", serializedComponentSaveStates);

			var serializedMarker = new JArray();
			foreach (var marker in instance.Markers)
			{
				serializedMarker.Add(jsonWriter.ToJson(marker));
			}

			json.Add("markers", serializedMarker);

			var serializedAssetSaveStates = new JArray();
			foreach (var saveState in instance.ActiveAssetSaveStates)
			{
				serializedAssetSaveStates.Add(jsonWriter.ToJson(saveState));
			}

			json.Add("activeAssetSaveStates", serializedAssetSaveStates);
		}
	}
}
