/*
 * Base for class-based enumerations that hold an integer value and a display name. ToString
 * returns the display name, and CompareTo orders by value.
 */
using System;

namespace ZALVITIX.Core
{
	public abstract class Enumeration : IComparable
	{
		private readonly int _value;

		private readonly string _displayName;

		protected Enumeration() { }

		protected Enumeration(int value, string displayName)
		{
			_value = value;
			_displayName = displayName;
		}

		public int Value
		{
			get { return _value; }
		}

		public string DisplayName
		{
			get { return _displayName; }
		}

		public override string ToString()
		{
			return DisplayName;
		}

		public int CompareTo(object other)
		{
			// Casts the argument, so comparing with anything that is not an Enumeration throws.
			return Value.CompareTo(((Enumeration)other).Value);
		}
	}
}
