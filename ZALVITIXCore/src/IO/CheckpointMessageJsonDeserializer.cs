/*
 * Turns a message JSON into a checkpoint message that takes only its title and trigger and ignores
 * any other properties.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;
using System.Linq;

namespace ZALVITIX.Core.IO
{
    public partial class CheckpointMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        public CheckpointMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup) 
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        { }

        /// <summary>
        /// The checkpoint's title is the content ID in the "title" string property.
        /// </summary>
        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            // Only the first "title" property counts; if it is missing or is not a
            // StringMessageProperty, the checkpoint gets a null title.
            var title = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("title")) as StringMessageProperty;
            return new CheckpointMessage(id, title != null ? title.Value : null, trigger);
        }
    }
}
