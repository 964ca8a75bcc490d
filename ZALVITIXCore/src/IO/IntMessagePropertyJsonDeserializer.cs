/*
 * Deserializes a message property whose "value" key holds an int, keeping the type and usage read
 * by the base class.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public class IntMessagePropertyJsonDeserializer : BaseMessagePropertyJsonDeserializer
    {
        protected override IMessageProperty CreateMessageProperty(string type, string usage, JToken messagePropertyJson)
        {
            int value = messagePropertyJson.Value<int>("value");
            return new IntMessageProperty(type, usage, value);
        }
    }
}
