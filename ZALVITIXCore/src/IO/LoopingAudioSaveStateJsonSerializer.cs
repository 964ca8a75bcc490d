/*
 * Writes a looping audio save state into a JSON object tagged with the type name
 * looping-audio-save-state. It stores the saved entity ID, the audio type as a string, the pitch
 * and the volume.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.SaveState;

namespace ZALVITIX.Core.IO
{
    public class LoopingAudioSaveStateJsonSerializer : BaseJsonSerializer<LoopingAudioSaveState>
    {
        protected override string GetJsonType()
        {
            return "looping-audio-save-state";
        }

        protected override void WriteJson(LoopingAudioSaveState instance, JObject json,
            IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
            // The audio type is stored in the string form produced by
            // ConvertMessageAudioTypeToString, not as an enum number.
            json.Add("audioType", instance.AudioType.ConvertMessageAudioTypeToString());
            json.Add("pitch", instance.Pitch);
            json.Add("volume", instance.Volume);
        }
    }
}
