/*
 * Rebuilds a looping audio save state from JSON. The entity ID, pitch and volume are read
 * directly, and the audio type string is converted to its enum through the message audio type
 * extension.
 */
using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Messages;

using ZALVITIX.Core.SaveState;

using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.IO
{
	public class LoopingAudioSaveStateJsonDeserializer : IJsonDeserializer<ISaveStateItem>
	{
		public ISaveStateItem FromJson(JToken json)
		{
			var savedEntityID = json.Value<string>("savedEntityId");
			var audioTypeString = json.Value<string>("audioType");
			var audioType = ZALVITIX.Core.Messages.MessageAudioTypeExtension.ConvertStringToMessageAudioType(audioTypeString);
			var pitch = json.Value<float>("pitch");
			var volume = json.Value<float>("volume");

			return new LoopingAudioSaveState
			{
				SavedEntityID = savedEntityID,
				AudioType = audioType,
				Pitch = pitch,
				Volume = volume
			};
		}
	}
}
