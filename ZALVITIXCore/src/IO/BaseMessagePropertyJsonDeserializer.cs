/*
 * Reads the "type" and "usage" keys common to every message property, then passes them with the
 * whole JSON token to CreateMessageProperty so that each subclass can read its own extra keys,
 * such as "value".
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public abstract class BaseMessagePropertyJsonDeserializer : IJsonDeserializer<IMessageProperty>
    {
        protected abstract IMessageProperty CreateMessageProperty(string type, string usage, JToken messagePropertyJson);
        public IMessageProperty FromJson(JToken json)
        {
            string      type    = json.Value<string>("type");
            string      usage   = json.Value<string>("usage");
            return      CreateMessageProperty(type, usage, json);
        }
    }
}
