/*
 * Applies the configured operator to an attribute with a fixed integer operand. For example,
 * Subtract with 2 lowers 5 to 3.
 */
using System;

namespace ZALVITIX.Core
{
	public class AttributeValueFeedback : AttributeFeedback
	{
		private readonly int _value;

		public AttributeValueFeedback(string id, string targetID, OperatorType @operator, Func<string, IMarker> getMarker, GamebookCallbacks callbacks, int value) : base(id, targetID, @operator, getMarker, callbacks)
		{
			_value = value;
		}

		protected override int GetValue()
		{
			return _value;
		}
	}
}
