/*
 * Reads the id, name and capabilityId fields of a JSON asset property into a new
 * EmotionAssetProperty; nothing else in the JSON is read or checked.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.Core;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.GraphicNovel.IO
{
    /// <summary>
    /// Deserialize a JSON representation to an <see cref="EmotionAssetProperty"/>
    /// </summary>
    public class EmotionAssetPropertyJsonDeserializer : IJsonDeserializer<IAssetProperty>
    {
        public EmotionAssetPropertyJsonDeserializer()
        {
        }

        public IAssetProperty FromJson(JToken json)
        {
            var id = json.Value<string>("id");
            var name = json.Value<string>("name");
            var capabilityID = json.Value<string>("capabilityId");

            // A new instance is made on each call, so results never share state.
            return new EmotionAssetProperty
            {
                ID           = id,
                Name         = name,
                CapabilityID = capabilityID,
            };
        }
    }
}
