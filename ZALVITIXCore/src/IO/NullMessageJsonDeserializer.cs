/*
 * Turns a message JSON into a NullMessage that keeps only its "id"; properties and trigger are not
 * read.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public class NullMessageJsonDeserializer: IJsonDeserializer<IMessage>
    {
        public IMessage FromJson(JToken json)
        {
            string id = json.Value<string>("id");            
            return new NullMessage(id);
        }
    }
}
