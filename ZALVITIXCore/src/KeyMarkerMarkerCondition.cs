/*
 * Compares a key marker with the current bool of another marker, which is looked up by ID each
 * time the condition is checked.
 */
using UnityEngine;
using System;

namespace ZALVITIX.Core
{
	public class KeyMarkerMarkerCondition : BaseCondition<KeyMarker, bool>
	{
		private readonly string _compareMarkerID;

		public KeyMarkerMarkerCondition(string id, string targetID, ComparatorType comparatorType, Func<string, IMarker> getMarker, string compareMarkerID) : base(id, targetID, comparatorType, getMarker)
		{
			_compareMarkerID = compareMarkerID;
		}

		protected override bool GetValue()
		{
			var marker = _getMarker(_compareMarkerID) as IMarker<bool>;
			if (marker != null)
			{
				return marker.Value;
			}

			// A compare marker that is missing or not a bool marker is logged and treated as
			// false.
			Debug.LogErrorFormat("{0} could not find marker for ID {1}", GetType(), _compareMarkerID);
			return false;
		}
	}
}
