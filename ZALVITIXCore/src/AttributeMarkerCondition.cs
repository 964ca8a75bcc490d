/*
 * Compares an attribute with the current integer of another marker, which is looked up by ID on
 * each evaluation.
 */
using UnityEngine;
using System;

namespace ZALVITIX.Core
{
	public class AttributeMarkerCondition : BaseCondition<Attribute, int>
	{
		private readonly string _compareMarkerID;

		public AttributeMarkerCondition(string id, string target, ComparatorType comparatorType, Func<string, IMarker> getMarker, string compareMarkerID) : base(id, target, comparatorType, getMarker)
		{
			_compareMarkerID = compareMarkerID;
		}

		protected override int GetValue()
		{
			var marker = _getMarker(_compareMarkerID) as IMarker<int>;
			if (marker != null)
			{
				return marker.Value;
			}

			// A compare marker that is missing or not an int marker is logged and compared as 0.
			Debug.LogErrorFormat("{0} could not find marker for ID {1}", GetType(), _compareMarkerID);
			return 0;
		}
	}
}
