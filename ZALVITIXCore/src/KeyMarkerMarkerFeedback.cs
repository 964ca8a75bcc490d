/*
 * Copies another marker's bool into the target key marker when the feedback is applied.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
	public class KeyMarkerMarkerFeedback : BaseFeedback<bool>
	{
		private readonly string _feedbackMarkerID;

		public KeyMarkerMarkerFeedback(string id, string targetID, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, string feedbackMarkerID) : base(id, targetID, getMarker, callbacks)
		{
			_feedbackMarkerID = feedbackMarkerID;
		}

		protected override bool GetValue()
		{
			var marker = _getMarker(_feedbackMarkerID) as IMarker<bool>;
			if (marker != null)
			{
				return marker.Value;
			}

			// If the source is missing, the target is set to false after the error is logged.
			Debug.LogErrorFormat("{0} could not find marker for ID {1}", GetType(), _feedbackMarkerID);
			return false;
		}
	}
}
