/*
 * Compares an asset ID marker's string with the current string of another marker, which is fetched
 * by ID on each evaluation.
 */
using System;

namespace ZALVITIX.Core
{
	public class AssetIdMarkerMarkerCondition : BaseCondition<AssetIdMarker, string>
	{
		private readonly string _compareMarkerID;

		public AssetIdMarkerMarkerCondition(string id, string target, ComparatorType comparatorType, Func<string, IMarker> getMarker, string compareMarkerID) : base(id, target, comparatorType, getMarker)
		{
			_compareMarkerID = compareMarkerID;
		}

		protected override string GetValue()
		{
			var marker = _getMarker(_compareMarkerID) as IMarker<string>;
			if (marker != null)
			{
				return marker.Value;
			}

			// A compare marker that is missing or not a string marker is logged and yields null as
			// the right-hand value.
			UnityEngine.Debug.LogErrorFormat("{0} could not find marker for ID {1}", GetType(), _compareMarkerID);
			return null;
		}
	}
}
