/*
 * Builds an attribute value feedback from a feedback JSON object's id, target marker id, int value
 * and operator, together with the marker lookup and gamebook callbacks given at construction. The
 * operator is parsed by OperatorType.GetFromString.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AttributeValueFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;

        public AttributeValueFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks) {
            _getMarker = getMarker;
            _callbacks = callbacks;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId = json.Value<string>(Keys.Json.Feedback.TargetId);
            int value  = json.Value<int>(Keys.Json.Feedback.Value);
            string operatorString = json.Value<string>(Keys.Json.Feedback.OperatorType);


            // The constructor wants the operator before the dependencies and the value last,
            // whatever order the keys were read in.
            AttributeValueFeedback feedback = new AttributeValueFeedback(id, targetId, OperatorType.GetFromString(operatorString), _getMarker, _callbacks, value);
            return feedback;
        }
    }
}
