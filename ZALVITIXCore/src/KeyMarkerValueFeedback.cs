/*
 * Sets the target key marker to a fixed bool each time the feedback is applied.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
	public class KeyMarkerValueFeedback : BaseFeedback<bool>
	{
		private readonly bool _value;

		public KeyMarkerValueFeedback(string id, string markerID, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, bool value) : base(id, markerID, getMarker, callbacks)
		{
			_value = value;
		}

		protected override bool GetValue()
		{
			return _value;
		}
	}
}
