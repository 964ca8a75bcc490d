/*
 * Builds a key marker value feedback from a feedback JSON object's id, target marker id and
 * boolean value, adding the marker lookup and gamebook callbacks given at construction. The
 * marker-feedback reader reads the same keys but keeps the value a string.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class KeyMarkerValueFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;

        public KeyMarkerValueFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks) {
            _getMarker = getMarker;
            _callbacks = callbacks;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId = json.Value<string>(Keys.Json.Feedback.TargetId);
            bool value = json.Value<bool>(Keys.Json.Feedback.Value);

            KeyMarkerValueFeedback feedback = new KeyMarkerValueFeedback(id, targetId, _getMarker, _callbacks, value);
            return feedback;
        }
    }
}
