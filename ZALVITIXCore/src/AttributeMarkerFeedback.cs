/*
 * Applies the attribute's operator using the integer held by another marker, read at apply time.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
	public class AttributeMarkerFeedback : AttributeFeedback
	{
		private readonly string _feedbackMarkerID;

		public AttributeMarkerFeedback(string id, string targetID, OperatorType @operator, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, string feedbackMarkerID) : base(id, targetID, @operator, getMarker, callbacks)
		{
			_feedbackMarkerID = feedbackMarkerID;
		}

		protected override int GetValue()
		{
			var marker = _getMarker(_feedbackMarkerID) as IMarker<int>;
			if (marker != null)
			{
				return marker.Value;
			}

			// A missing source is logged and read as 0. Add and Subtract then leave the target
			// unchanged, while Set writes 0 clamped to the range.
			Debug.LogErrorFormat("{0} could not find marker for ID {1}", GetType(), _feedbackMarkerID);
			return 0;
		}
	}
}
