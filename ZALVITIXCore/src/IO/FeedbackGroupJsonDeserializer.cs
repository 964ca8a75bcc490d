/*
 * Builds a feedback group from JSON: its id and the member feedback ids in array order. Both are
 * handed to the group along with the feedback lookup given at construction; no member is looked up
 * here.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class FeedbackGroupJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IFeedback> _getFeedback;

        public FeedbackGroupJsonDeserializer(Func<string, IFeedback> getFeedback) {
            _getFeedback = getFeedback;
        }

        public IFeedback FromJson(JToken json) {
            var id = json.Value<string>(Keys.Json.ID);
            var feedbackIDs = new List<string>();

            foreach (var feedbackIDToken in json[Keys.Json.Feedback.FeedbackIds]) {
                feedbackIDs.Add(feedbackIDToken.Value<string>());
            }

            FeedbackGroup feedbackComponent = new FeedbackGroup(id, feedbackIDs, _getFeedback);
            return feedbackComponent;
        }
    }
}
