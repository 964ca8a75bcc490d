/*
 * Turns a message JSON into an effect message that names an effect and chooses whether it starts
 * or stops.
 */
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json;
using System;
using System.Linq;

namespace ZALVITIX.Core.IO
{
    public partial class EffectMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        public EffectMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup) 
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        { }

        /// <summary>
        /// The effect is named by the "effect" string property; "switch" is "start" (default) or
        /// "stop".
        /// </summary>
        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            // A missing "effect" property, or one that is not a StringMessageProperty, gives a
            // null effect name.
            var effect = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("effect")) as StringMessageProperty;
            var switchProperty = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("switch")) as StringMessageProperty;
            // Enum.Parse runs case-insensitively here, so "STOP" and "stop" both give Stop. A
            // value that is neither a member name nor a number makes Enum.Parse throw an
            // ArgumentException.
            var switchType = switchProperty != null
                ? (EffectMessage.EffectSwitchType)Enum.Parse(typeof(EffectMessage.EffectSwitchType), switchProperty.Value, true)
                : EffectMessage.EffectSwitchType.Start;
            return new EffectMessage(id, effect != null ? effect.Value : null, switchType, trigger);
        }
    }
}
