/*
 * Reads a contact info component straight from JSON, taking only its "id" and "assetId" strings.
 * It needs no injected services.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.GraphicNovel.IO
{
    public class PhoneCallContactInfoComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
    {
        public IModuleComponent FromJson(JToken json)
        {
            var id = json.Value<string>("id");
            var assetId = json.Value<string>("assetId");

            return new PhoneCallContactInfoComponent(id, assetId);
        }
    }
}
