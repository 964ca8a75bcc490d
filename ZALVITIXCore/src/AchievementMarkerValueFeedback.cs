/*
 * Sets an achievement marker to a fixed bool that is given at construction.
 */
using ZALVITIX.Core.Nodes;
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
    public class AchievementMarkerValueFeedback : BaseFeedback<bool>
    {
        
        private readonly bool _value;
        private readonly Func<string> _getCurrentNodeId;

        public AchievementMarkerValueFeedback(string id, string markerID, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, bool value, Func<string> getCurrentNodeId) : base(id, markerID, getMarker, callbacks)
        {
            _value = value;
            _getCurrentNodeId = getCurrentNodeId;
        }

        /// <summary>
        /// Setting true also stamps UnlockedAtNodeID with the ID returned by the supplied function
        /// at apply time. Setting false keeps the earlier stamp.
        /// </summary>
        protected override void ApplyFeedback(IMarker<bool> marker)
        {
            var data = marker as AchievementMarker;
            data.Value = GetValue();
            if (GetValue())
            {

                data.UnlockedAtNodeID = _getCurrentNodeId();
            }
        }

        protected override bool GetValue()
        {
            return _value;
        }
    }
}
