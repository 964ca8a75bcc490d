/*
 * Turns a message JSON into a notification message with a title and body text, plus the reading
 * speed and marker delegates kept by TextMessageJsonDeserializer.
 */
using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using System.Linq;

namespace ZALVITIX.Core.IO
{
    public class NotificationMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public NotificationMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup, Func<string, IMarker> getMarker, Func<float> getReadingSpeed = null)
            : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        { }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messages, ITrigger trigger = null)
        {
            // Both "title" and "message" are required as LocalizedTextMessageProperty entries,
            // since each is dereferenced when the message is built.
            LocalizedTextMessageProperty title   = messages.FirstOrDefault(mp => mp.Usage.Equals("title"))   as LocalizedTextMessageProperty;            
                LocalizedTextMessageProperty text        = messages.FirstOrDefault(mp => mp.Usage.Equals("message")) as LocalizedTextMessageProperty;
            // _getReadingSpeed may be null because the constructor makes it optional, and it is
            // passed on unchanged.
            return new NotificationMessage(
                id, 
                text.GetLocalizedText, 
                _getReadingSpeed, 
                title.GetLocalizedText, 
                _getMarker, 
                trigger
            );
        }
    }
}
