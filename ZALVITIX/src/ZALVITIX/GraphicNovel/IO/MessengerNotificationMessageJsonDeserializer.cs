/*
 * Builds a messenger notification message from two localized text properties, "title" and
 * "message", plus the reading speed getter and marker lookup held by the base class.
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
    public class MessengerNotificationMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public MessengerNotificationMessageJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup,
            Func<string, IMarker> getMarker,
            Func<float> getReadingSpeed = null)
                : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        {
        }
        
        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            var titleProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("title")) as LocalizedTextMessageProperty;
            var textProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("message")) as LocalizedTextMessageProperty;
            // The body text comes before the title in this constructor, with the reading speed
            // getter between them. Neither property is null-checked, so both must be present.
            return new MessengerNotificationMessage(id, textProp.GetLocalizedText, _getReadingSpeed, titleProp.GetLocalizedText, _getMarker, trigger);
        }
    }
}
