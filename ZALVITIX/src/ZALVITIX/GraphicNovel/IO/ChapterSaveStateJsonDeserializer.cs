/*
 * Rebuilds a ChapterSaveState from JSON written by ChapterSaveStateJsonSerializer. It reads the
 * four plain fields and, when present, hands the nested "episodeSaveState" object to an
 * EpisodeSaveStateJsonDeserializer. A missing episode object leaves EpisodeSaveState null, which
 * mirrors the serializer: it writes that key only for a non-null state.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class ChapterSaveStateJsonDeserializer : IJsonDeserializer<ChapterSaveState>
    {
        private readonly EpisodeSaveStateJsonDeserializer _episodeSaveStateDeserializer;

        public ChapterSaveStateJsonDeserializer(EpisodeSaveStateJsonDeserializer episodeSaveStateDeserializer)
        {
            _episodeSaveStateDeserializer = episodeSaveStateDeserializer;
        }

        public ChapterSaveState FromJson(JToken json)
        {
            var savedEntityId = json.Value<string>("savedEntityId");
            var chapterNumber = json.Value<int>("chapterNumber");
            var currentState = json.Value<string>("currentState");
            var episodeId = json.Value<string>("episodeId");
            var episodeSaveStateData = json.Value<JObject>("episodeSaveState");
            EpisodeSaveState episodeSaveState = null;
            // An absent key means no episode was saved, and the episode deserializer is not
            // called.
            if (episodeSaveStateData != null)
            {
                // Because of the 'as' cast, a result of another type also becomes null instead of
                // throwing.
                episodeSaveState = _episodeSaveStateDeserializer.FromJson(episodeSaveStateData) as EpisodeSaveState;
            } 

            return new ChapterSaveState
            {
                SavedEntityID = savedEntityId,
                ChapterNumber = chapterNumber,
                CurrentState = currentState,
                EpisodeID = episodeId,
                EpisodeSaveState = episodeSaveState
            };
        }
    }
}
