/*
 * Reads a feedback JSON object's id, target marker id and boolean value, and builds an
 * achievement-marker value feedback from them. The marker lookup, gamebook callbacks and
 * current-node-id delegate given at construction are passed on without being called.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AchievementMarkerValueFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;
        private readonly Func<string> _getCurrentNodeID;

        public AchievementMarkerValueFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks, Func<string> getCurrentNodeID) {
            _getMarker = getMarker;
            _callbacks = callbacks;
            _getCurrentNodeID = getCurrentNodeID;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId = json.Value<string>(Keys.Json.Feedback.TargetId);
            // The value is read as a bool, where the marker-feedback reader keeps it a string.
            bool value = json.Value<bool>(Keys.Json.Feedback.Value);

            AchievementMarkerValueFeedback feedback = new AchievementMarkerValueFeedback(id, targetId, _getMarker, _callbacks, value, _getCurrentNodeID);
            return feedback;
        }
    }
}
