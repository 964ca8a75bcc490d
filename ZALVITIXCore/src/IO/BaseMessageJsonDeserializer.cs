/*
 * Holds the FromJson shared by message deserializers. It reads the id, runs every entry of
 * "messageProperties" through the injected property group and deserializes "trigger" when present.
 * It then hands all of this to the subclass's CreateMessage, which picks the properties it needs
 * by usage.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public abstract class BaseMessageJsonDeserializer : IJsonDeserializer<IMessage>
    {
        protected IJsonDeserializer<ITrigger>         _triggerDeserializer;
        protected IJsonDeserializer<IMessageProperty> _messagePropertyDeserializerGroup;

        protected abstract IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null);

        protected BaseMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup)
        {
            _triggerDeserializer          = triggerDeserializer;
            _messagePropertyDeserializerGroup = messagePropertyDeserializerGroup;
        }

        public IMessage FromJson(JToken json)
        {
            string   id                     = json.Value<string>("id");
            JArray   messagePropertiesJson  = json.Value<JArray>("messageProperties");
            var      messageProperties      = new List<IMessageProperty>();
            // Properties keep their JSON order, which matters because subclasses take the first
            // match for each usage; "messageProperties" has to be present for this loop.
            foreach (var messageProperty in messagePropertiesJson)
            {
                messageProperties.Add(_messagePropertyDeserializerGroup.FromJson(messageProperty));
            }

            JObject  triggerJson            = json.Value<JObject>("trigger");
            ITrigger trigger                = null;
            // With no "trigger" object, trigger stays null, which is also CreateMessage's default.
            if (triggerJson != null)
            {
                trigger = _triggerDeserializer.FromJson(triggerJson);
            }

            return CreateMessage(id, messageProperties.ToArray(), trigger);
        }
    }
}
