/*
 * Turns a message JSON into a pause message that keeps only its ID and trigger; the base class
 * still deserializes every property, but none of them is used.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public class PauseMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        public PauseMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup) 
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        { }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            return new PauseMessage(id, trigger);
        }
    }
}
