/*
 * Builds a messenger narrative message from the first "message" localized text property. The
 * reading speed getter and marker lookup come from the TextMessageJsonDeserializer base.
 */
using System;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovel.IO
{
    public class MessengerNarrativeMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public MessengerNarrativeMessageJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup,
            Func<string, IMarker> getMarker,
            Func<float> getReadingSpeed = null)
                : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        {
        }
        
        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            var textProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("message")) as LocalizedTextMessageProperty;
            // The argument order differs from the dialogue deserializers: here the reading speed
            // getter comes before the marker lookup.
            return new MessengerNarrativeMessage(id, textProp.GetLocalizedText, _getReadingSpeed, _getMarker, trigger);
        }
    }
}
