/*
 * Turns a message JSON into an audio stop message for the audio type fixed at construction, with
 * an optional fade length read from the "fade-duration" property.
 */
using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Json.Linq;
using System.Linq;
using ZALVITIX.Core.Json;

namespace ZALVITIX.Core.IO
{
    public class AudioStopMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        readonly MessageAudioType _typeToStop;

        public AudioStopMessageJsonDeserializer(MessageAudioType typeToStop, IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup)
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        {
            _typeToStop = typeToStop;
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            // Only the first property with usage "fade-duration" counts. If that one is not an
            // IntMessageProperty, the cast gives null and 0 is passed as the fallback, even if a
            // later match is an int.
            IntMessageProperty fadeDurationInMilliseconds = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("fade-duration")) as IntMessageProperty;

            return new AudioStopMessage(id, JsonUtils.GetNullableValueOrDefault<int>(fadeDurationInMilliseconds?.Value, 0), _typeToStop, trigger);
        }
    }
}
