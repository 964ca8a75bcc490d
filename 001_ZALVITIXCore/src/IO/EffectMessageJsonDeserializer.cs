using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json;

namespace ZALVITIX.Core.IO
{
    public partial class EffectMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        /// <summary>
        /// Reads effect messages with the shared id, property and trigger handling; its
        /// CreateMessage is in the other part of this partial class.
        /// </summary>
        public EffectMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup) 
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        { }
    }
}
