/*
 * Serves as the abstract base for message deserializers that also need a marker lookup by ID and
 * an optional reading speed, storing both for subclasses to pass into the messages they build.
 */
using System;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public abstract class TextMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        protected Func<string, IMarker> _getMarker;
        /// <summary>
        /// Null when the constructor gets no reading speed.
        /// </summary>
        protected Func<float> _getReadingSpeed;

        public TextMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup, Func<string, IMarker> getMarker, Func<float> getReadingSpeed = null)
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        {
            _getMarker = getMarker;
            _getReadingSpeed = getReadingSpeed;
        }                
    }
}
