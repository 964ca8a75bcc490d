using System;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public partial class WaitMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        /// <summary>
        /// Reads wait messages with the shared text-message settings; its CreateMessage is in the
        /// other part of this partial class.
        /// </summary>
        public WaitMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup, Func<string, IMarker> getMarker, Func<float> getReadingSpeed = null)
            : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        { }
    }
}
