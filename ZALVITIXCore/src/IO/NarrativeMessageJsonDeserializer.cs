/*
 * Turns a message JSON into a narrative message built from its "message" text, plus the reading
 * speed and marker delegates of TextMessageJsonDeserializer.
 */
using System;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json;
using System.Linq;

namespace ZALVITIX.Core.IO
{
    public class NarrativeMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public NarrativeMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup, Func<string, IMarker> getMarker, Func<float> getReadingSpeed = null) 
            : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        { }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messages, ITrigger trigger = null)
        {
            // The "message" property is required as a LocalizedTextMessageProperty, since it is
            // dereferenced below; all other properties are ignored.
            LocalizedTextMessageProperty text   = messages.FirstOrDefault(mp => mp.Usage.Equals("message"))    as LocalizedTextMessageProperty;
            return new NarrativeMessage(
                id,
                text.GetLocalizedText,
                _getReadingSpeed,
                _getMarker,
                trigger
            );
        }
    }
}
