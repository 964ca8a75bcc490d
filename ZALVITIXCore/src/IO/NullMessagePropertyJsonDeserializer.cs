/*
 * Turns a property JSON into a NullMessageProperty that keeps only its "type" and "usage" and
 * reads no value.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public class NullMessagePropertyJsonDeserializer : IJsonDeserializer<IMessageProperty>
    {
        public IMessageProperty FromJson(JToken json)
        {
            string type     = json.Value<string>("type");
            string usage    = json.Value<string>("usage");
            return new NullMessageProperty(type, usage);
        }
    }
}
