/*
 * Restores a GraphicNovelComponentSaveState from the two keys its serializer writes, the saved
 * entity ID and the current message ID. The result is returned typed as ISaveStateItem.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.SaveState;

namespace ZALVITIX.GraphicNovel.IO
{
    public class GraphicNovelComponentSaveStateJsonDeserializer
        : IJsonDeserializer<ISaveStateItem>
    {
        public ISaveStateItem FromJson(JToken json)
        {
            var saveState = new GraphicNovelComponentSaveState();
            saveState.SavedEntityID = json.Value<string>("savedEntityId");
            saveState.CurrentMessageID = json.Value<string>("currentMessageId");

            return saveState;
        }
    }
}
