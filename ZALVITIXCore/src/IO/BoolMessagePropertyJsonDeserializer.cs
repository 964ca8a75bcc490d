/*
 * Deserializes a message property whose "value" key holds a bool, keeping the type and usage read
 * by the base class.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public class BoolMessagePropertyJsonDeserializer : BaseMessagePropertyJsonDeserializer
    {
        protected override IMessageProperty CreateMessageProperty(string type, string usage, JToken messagePropertyJson)
        {
            bool value = messagePropertyJson.Value<bool>("value");
            return new BoolMessageProperty(type, usage, value);
        }
    }
}
