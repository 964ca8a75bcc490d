/*
 * Class-based enumeration of the comparison operators that conditions use. Each instance carries a
 * numeric value for ordering, a display name and an operator string. The operator string drives
 * both parsing from text and evaluation in IsTrueFor.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ZALVITIX.Core
{
	public class ComparatorType : Enumeration
	{
		public static readonly ComparatorType Smaller = new ComparatorType(5, "Smaller", "<");
        public static readonly ComparatorType Greater = new ComparatorType(1, "Greater", ">");
        public static readonly ComparatorType Equal = new ComparatorType(0, "Equal", "==");
        public static readonly ComparatorType NotEqual = new ComparatorType(4, "Not Equal", "!=");
        public static readonly ComparatorType GreaterOrEqual = new ComparatorType(2, "Greater Or Equal", ">=");
		public static readonly ComparatorType LesserOrEqual = new ComparatorType(3, "Lesser Or Equal", "<=");

		public string OperatorString { get; private set; }

		private ComparatorType(int value, string displayName, string jsonString) : base(value, displayName)
		{
			if (jsonString == null)
			{
				throw new ArgumentNullException(nameof(jsonString));
			}

			OperatorString = jsonString;
		}

		public static IEnumerable<ComparatorType> GetAll()
		{
			yield return Equal;
			yield return GreaterOrEqual;
			yield return LesserOrEqual;
			yield return Greater;
			yield return Smaller;
		}

		public static ComparatorType GetFromOperatorString(string operatorString)
		{
			switch (operatorString)
			{
				case "<":
					return Smaller;
				case ">":
					return Greater;
				case "<=":
					return LesserOrEqual;
				case ">=":
					return GreaterOrEqual;
				case "==":
					return Equal;
				case "!=":
					return NotEqual;
				default:
					throw new ArgumentException("Invalid comparison operator: {0}", operatorString);
			}
		}

		/// <summary>
		/// Returns the raw CompareTo result and ignores which operator this instance is. For
		/// example, Compare(2, 5) is negative even when called on Greater.
		/// </summary>
		public int Compare<T>(T left, T right) where T : IComparable<T>
		{
			return left.CompareTo(right);
		}

		/// <summary>
		/// The left value receives the CompareTo and Equals calls, so it must be non-null. Smaller
		/// with 2 and 5 gives true, because 2.CompareTo(5) is negative.
		/// </summary>
		public bool IsTrueFor<T>(T left, T right) where T : IComparable<T>
		{
			switch (OperatorString)
			{
				case "<":
					return left.CompareTo(right) < 0;
				case ">":
					return left.CompareTo(right) > 0;
				case "<=":
					return left.CompareTo(right) <= 0;
				case ">=":
					return left.CompareTo(right) >= 0;
				// Equality uses Equals rather than CompareTo, so any type where the two disagree
				// follows Equals.
				case "==":
					return left.Equals(right);
				case "!=":
					return !left.Equals(right);
				default:
					throw new ArgumentException("Invalid comparison operator: {0}", OperatorString);
			}
		}
	}
}
