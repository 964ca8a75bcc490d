/*
 * Reads a feedback JSON object's id, target marker id and string value, and wraps them in an
 * achievement-marker feedback. The marker lookup, gamebook callbacks and current-node-id delegate
 * given to the constructor are handed over without being called.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AchievementMarkerMarkerFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;
        private readonly Func<string> _getCurrentNodeID;

        public AchievementMarkerMarkerFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks, Func<string> getCurrentNodeID) {
            _getMarker = getMarker;
            _callbacks = callbacks;
            _getCurrentNodeID = getCurrentNodeID;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId  = json.Value<string>(Keys.Json.Feedback.TargetId);
            // The value is kept as a string here, while the value-feedback reader in this folder
            // reads a bool.
            string value  = json.Value<string>(Keys.Json.Feedback.Value);

            AchievementMarkerMarkerFeedback feedback = new AchievementMarkerMarkerFeedback(id, targetId, _getMarker, _callbacks, value, _getCurrentNodeID);
            return feedback;
        }
    }
}
