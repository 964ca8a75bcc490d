/*
 * Compares a key marker with a fixed bool using the configured comparator. For example, Equal with
 * true is met only when the key is set.
 */
using System;

namespace ZALVITIX.Core
{
	public class KeyMarkerValueCondition : BaseCondition<KeyMarker, bool>
	{
		private readonly bool _value;

		public KeyMarkerValueCondition(string id, string target, ComparatorType comparatorType, Func<string, IMarker> getMarker, bool value) : base(id, target, comparatorType, getMarker)
		{
			_value = value;
		}

		protected override bool GetValue()
		{
			return _value;
		}
	}
}
