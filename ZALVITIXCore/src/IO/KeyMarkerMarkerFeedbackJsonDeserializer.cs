/*
 * Builds a key marker feedback from a feedback JSON object's id, target marker id and string
 * value, together with the marker lookup and gamebook callbacks given at construction. The
 * value-feedback reader differs only in reading the value as a bool.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class KeyMarkerMarkerFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;

        public KeyMarkerMarkerFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks) {
            _getMarker = getMarker;
            _callbacks = callbacks;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId = json.Value<string>(Keys.Json.Feedback.TargetId);
            string value = json.Value<string>(Keys.Json.Feedback.Value);

            KeyMarkerMarkerFeedback feedback = new KeyMarkerMarkerFeedback(id, targetId, _getMarker, _callbacks, value);
            return feedback;
        }
    }
}
