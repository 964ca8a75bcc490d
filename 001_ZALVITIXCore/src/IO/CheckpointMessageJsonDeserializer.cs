using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.IO
{
    public partial class CheckpointMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        /// <summary>
        /// Reads checkpoint messages with the shared id, property and trigger handling; its
        /// CreateMessage is in the other part of this partial class.
        /// </summary>
        public CheckpointMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup) 
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        { }
    }
}
