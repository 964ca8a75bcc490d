/*
 * Copies the bool of a source marker into an achievement marker, and when that bool is true
 * records the current node ID as the place it was unlocked.
 */
using ZALVITIX.Core.Nodes;
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
    public class AchievementMarkerMarkerFeedback : BaseFeedback<bool>
    {
        private readonly string _feedbackMarkerID;
        private readonly Func<string> _getCurrentNodeId;

        public AchievementMarkerMarkerFeedback(string id, string markerID, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, string feedbackMarkerID, Func<string> getCurrentNodeId) : base(id, markerID, getMarker, callbacks)
        {
            _feedbackMarkerID = feedbackMarkerID;
            _getCurrentNodeId = getCurrentNodeId;
        }

        protected override void ApplyFeedback(IMarker<bool> marker)
        {
            var data = marker as AchievementMarker;
            data.Value = GetValue();
            // A false value leaves UnlockedAtNodeID as it was, so an earlier unlock node stays
            // recorded. GetValue runs twice here, and each run repeats the marker lookup.
            if(GetValue())
            {
                data.UnlockedAtNodeID = _getCurrentNodeId();
            }
        }

        protected override bool GetValue()
        {
            var marker = _getMarker(_feedbackMarkerID) as IMarker<bool>;
            if (marker != null)
            {
                return marker.Value;
            }

            // A missing source is logged and read as false, which clears the achievement.
            Debug.LogErrorFormat("{0} could not find marker for ID {1}", GetType(), _feedbackMarkerID);
            return false;
        }
    }
}
