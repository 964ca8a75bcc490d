/*
 * Writes a ChapterSaveState as its ID, chapter number, current state and episode ID. Its episode
 * save state is nested through the supplied IJsonWriter.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class ChapterSaveStateJsonSerializer : BaseJsonSerializer<ChapterSaveState>
    {
        protected override string GetJsonType()
        {
            return "chapter-save-state";
        }

        protected override void WriteJson(ChapterSaveState instance, JObject json, IJsonWriter jsonWriter = null)
        {
            json.Add("savedEntityId", instance.SavedEntityID);
            json.Add("chapterNumber", instance.ChapterNumber);
            json.Add("currentState", instance.CurrentState);
            json.Add("episodeId", instance.EpisodeID);
            // The "episodeSaveState" key is written only when a state exists.
            // ChapterSaveStateJsonDeserializer treats a missing key as null.
            if (instance.EpisodeSaveState != null)
            {
                json.Add("episodeSaveState", jsonWriter.ToJson(instance.EpisodeSaveState));
            }
        }
    }
}
