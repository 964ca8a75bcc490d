/*
 * Overwrites the target asset ID marker with a fixed string each time the feedback is applied.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
	public class AssetIdMarkerValueFeedback : BaseFeedback<string>
	{
		private readonly string _value;

		public AssetIdMarkerValueFeedback(string id, string targetID, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, string value) : base(id, targetID, getMarker, callbacks)
		{
			_value = value;
		}

		protected override string GetValue()
		{
			return _value;
		}
	}
}
