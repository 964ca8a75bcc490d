/*
 * Changes an Attribute by an integer taken from GetValue. The stored OperatorType chooses whether
 * to set, add, subtract, multiply or divide.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
	public abstract class AttributeFeedback : BaseFeedback<int>, IOperateable<Attribute>, ISetable<Attribute>, IAddable<Attribute>, IMultiplyable<Attribute>
	{
		public OperatorType Operator { get; private set; }

		public AttributeFeedback(string id, string targetID, OperatorType @operator, Func<string, IMarker> getMarker, GamebookCallbacks callbacks) : base(id, targetID, getMarker, callbacks)
		{
			Operator = @operator;
		}
    
		public void Set(Attribute right)
		{
			right.Value = GetValue();
		}

		public void AddTo(Attribute right)
		{
			right.Value += GetValue();
		}

		public void SubtractFrom(Attribute right)
		{
			right.Value -= GetValue();
		}

		public void Multiply(Attribute right)
		{
			right.Value *= GetValue();
		}

		public void Divide(Attribute right)
		{
			right.Value /= GetValue();
		}

		/// <summary>
		/// OperatorType.Apply calls back into one of the methods above. Each of them writes through
		/// Attribute.Value, so results are clamped: 8 plus 5 with MaxValue 10 gives 10. Integer
		/// division truncates, so 7 / 2 gives 3.
		/// </summary>
		protected override void ApplyFeedback(IMarker<int> marker)
		{
			var att = marker as Attribute;
			Operator.Apply(this, att);
		}
	}
}
