/*
 * Integer marker whose setter keeps the value within MinValue and MaxValue. Reset restores the
 * starting value.
 */
using UnityEngine;
using ZALVITIX.Core.Nodes;
using UnityEngine.Events;
using System;
using static ZALVITIX.Core.ConditionGroup;

namespace ZALVITIX.Core
{
	public class Attribute : BaseMarker<int>, IResettable
	{
		private int _initialValue;

		public override int Value
		{
			get
			{
				return _value;
			}

			// Clamps to MinValue first, then to MaxValue. With range 0 to 10, setting 15 stores 10
			// and setting -3 stores 0. ValueChanged fires only if the clamped result differs from
			// the old value.
			set
			{
				var old = _value;
				_value = value < MinValue ? MinValue : value;
				_value = _value > MaxValue ? MaxValue : _value;

				if (!object.Equals(_value, old))
				{
					OnValueChanged(_value);
				}
			}
		}

		public int MinValue { get; private set; }

		public int MaxValue { get; private set; }

		public Attribute(string id, string title, int minValue, int maxValue, int value) : base(id, title)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			MinValue = minValue;
			MaxValue = maxValue;
			_value = value;
			_initialValue = value;
		}

		public void Reset()
		{
			Value = _initialValue;
		}
	}
}
