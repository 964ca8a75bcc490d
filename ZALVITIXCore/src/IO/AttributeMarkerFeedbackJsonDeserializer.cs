/*
 * Builds an attribute marker feedback from a feedback JSON object's id, target marker id, value
 * and operator, plus the marker lookup and gamebook callbacks given at construction. The operator
 * is converted from its string form by OperatorType.GetFromString, and the value is kept as a
 * string.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AttributeMarkerFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;

        public AttributeMarkerFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks) {
            _getMarker = getMarker;
            _callbacks = callbacks;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId  = json.Value<string>(Keys.Json.Feedback.TargetId);
            string operatorString = json.Value<string>(Keys.Json.Feedback.OperatorType);
            // The value is kept as a string here, while the attribute value reader takes an int.
            string value  = json.Value<string>(Keys.Json.Feedback.Value);

            AttributeMarkerFeedback feedback = new AttributeMarkerFeedback(id, targetId, OperatorType.GetFromString(operatorString), _getMarker, _callbacks, value);
            return feedback;
        }
    }
}
