/*
 * Deserializes a message property whose "value" key holds a string, keeping the type and usage
 * read by the base class.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public class StringMessagePropertyJsonDeserializer : BaseMessagePropertyJsonDeserializer
    {
        protected override IMessageProperty CreateMessageProperty(string type, string usage, JToken messagePropertyJson)
        {
            string value = messagePropertyJson.Value<string>("value");
            return new StringMessageProperty(type, usage, value);
        }
    }
}
