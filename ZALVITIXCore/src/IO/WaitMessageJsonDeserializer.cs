/*
 * Turns a message JSON into a wait message from its text and duration, passing on the reading
 * speed and marker delegates of TextMessageJsonDeserializer.
 */
using System;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;
using System.Linq;

namespace ZALVITIX.Core.IO
{
    public partial class WaitMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public WaitMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup, Func<string, IMarker> getMarker, Func<float> getReadingSpeed = null)
            : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        { }

        /// <summary>
        /// A text message ("message") that waits the seconds of its "duration" float property.
        /// </summary>
        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            var text = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("message")) as LocalizedTextMessageProperty;
            // A missing duration, or one that is not a FloatMessageProperty, gives 0; "message" is
            // required because it is dereferenced below.
            var duration = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("duration")) as FloatMessageProperty;
            // One constructor argument is always passed as null.
            return new WaitMessage(id, text.GetLocalizedText, duration != null ? duration.Value : 0f, _getReadingSpeed, _getMarker, null, trigger);
        }
    }
}
