/*
 * Copies the string of a source marker into the target asset ID marker, using the base class's
 * plain assignment.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
	public class AssetIdMarkerMarkerFeedback : BaseFeedback<string>
	{
		private readonly string _feedbackMarkerID;

		public AssetIdMarkerMarkerFeedback(string id, string targetID, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, string feedbackMarkerID) : base(id, targetID, getMarker, callbacks)
		{
			_feedbackMarkerID = feedbackMarkerID;
		}

		protected override string GetValue()
		{
			var marker = _getMarker(_feedbackMarkerID) as IMarker<string>;
			if (marker != null)
			{
				return marker.Value;
			}

			// When the source cannot be found, the target is set to null after the error is
			// logged.
			Debug.LogErrorFormat("{0} could not find marker for ID {1}", GetType(), _feedbackMarkerID);
			return null;
		}
	}
}
