/*
 * Compares an attribute's value with a fixed integer using the configured comparator. For example,
 * >= with 3 is met by an attribute at 3.
 */
using System;

namespace ZALVITIX.Core
{
	public class AttributeValueCondition : BaseCondition<Attribute, int>
	{
		private readonly int _value;

		public AttributeValueCondition(string id, string target, ComparatorType comparatorType, Func<string, IMarker> getMarker, int value) : base(id, target, comparatorType, getMarker)
		{
			_value = value;
		}

		protected override int GetValue()
		{
			return _value;
		}
	}
}
