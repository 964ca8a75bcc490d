/*
 * Deserializes a message property whose "value" key holds a float, keeping the type and usage read
 * by the base class.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public class FloatMessagePropertyJsonDeserializer : BaseMessagePropertyJsonDeserializer
    {
        protected override IMessageProperty CreateMessageProperty(string type, string usage, JToken messagePropertyJson)
        {
            float value = messagePropertyJson.Value<float>("value");
            return new FloatMessageProperty(type, usage, value);
        }
    }
}
