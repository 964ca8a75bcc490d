/*
 * Compares an asset ID marker with a fixed string using the configured comparator. For example,
 * "==" is met only when the IDs are equal.
 */
using System;

namespace ZALVITIX.Core
{
	public class AssetIdMarkerValueCondition : BaseCondition<AssetIdMarker, string>
	{
		private readonly string _value;

		public AssetIdMarkerValueCondition(string id, string target, ComparatorType comparatorType, Func<string, IMarker> getMarker, string value) : base(id, target, comparatorType, getMarker)
		{
			_value = value;
		}

		protected override string GetValue()
		{
			return _value;
		}
	}
}
