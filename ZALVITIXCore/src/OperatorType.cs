/*
 * Class-based enumeration of the arithmetic operators that feedbacks use. An operator is parsed
 * from a symbol and applied by dispatching on that symbol.
 */
using UnityEngine;
using System;

namespace ZALVITIX.Core
{
	public class OperatorType : Enumeration
	{
		public static readonly OperatorType Add = new OperatorType(0, "Add", "+");
		public static readonly OperatorType Subtract = new OperatorType(1, "Subtract", "-");
		public static readonly OperatorType Multiply = new OperatorType(2, "Multiply", "*");
		public static readonly OperatorType Divide = new OperatorType(3, "Divide", "/");
		public static readonly OperatorType Set = new OperatorType(4, "Set", "=");

		public string OperatorString { get; protected set; }

		/// <summary>
		/// Apply and parsing go by the symbol string, so a new instance built with a known symbol
		/// behaves like the matching static one.
		/// </summary>
		public OperatorType(int value, string displayName, string operatorString) : base(value, displayName)
		{
			OperatorString = operatorString;
		}

		/// <summary>
		/// The left side supplies the operand and the right side is the one changed. Subtract with
		/// feedback 2 on a target of 5 leaves 3.
		/// </summary>
		public void Apply<U>(IOperateable<U> left, U right)
		{
			switch (OperatorString)
			{
				case "+":
					left.AddTo(right);
					break;
				case "-":
					left.SubtractFrom(right);
					break;
				case "*":
					left.Multiply(right);
					break;
				case "/":
					left.Divide(right);
					break;
				case "=":
					left.Set(right);
					break;
				default:
					throw new ArgumentException("Invalid comparison operator: {0}", OperatorString);
			}
		}

		public static OperatorType GetFromString(string operatorString)
		{
			switch (operatorString)
			{
				case "+":
					return Add;
				case "-":
					return Subtract;
				case "*":
					return Multiply;
				case "/":
					return Divide;
				case "=":
					return Set;
				default:
					throw new ArgumentException("Invalid comparison operator: {0}", operatorString);
			}
		}
	}
}
