/*
 * Base for conditions that compare a marker's value with a right-hand value that the subclass
 * supplies through GetValue. IsMet looks up the target marker by ID at every call, so it sees
 * current state, and hands both values to the ComparatorType.
 */
using UnityEngine;
using System;

namespace ZALVITIX.Core
{
	public abstract class BaseCondition<T, U> : ICondition where T : class, IMarker<U>
		where U : IComparable<U>
	{
		public string ID { get; protected set; }

		public string TargetID { get; protected set; }

		public ComparatorType ComparatorType { get; protected set; }

		protected readonly Func<string, IMarker> _getMarker;

		public BaseCondition(string id, string targetID, ComparatorType comparatorType, Func<string, IMarker> getMarker)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			if (targetID == null)
			{
				throw new ArgumentNullException(nameof(targetID));
			}

			if (getMarker == null)
			{
				throw new ArgumentNullException(nameof(getMarker));
			}

			ID = id;
			TargetID = targetID;
			ComparatorType = comparatorType;
			_getMarker = getMarker;
		}

		public bool IsMet()
		{
			// A marker of another type also fails this cast and takes the error branch, leaving
			// the outcome false.
			var gameStateData = _getMarker(TargetID) as T;
			var outcome = false;

			if (gameStateData != null)
			{
				// The target's value is the left operand. Greater with target 5 and GetValue 3
				// gives true.
				outcome = ComparatorType.IsTrueFor(gameStateData.Value, GetValue());
			}
			else
			{
				Debug.LogError(string.Format("Could not find game state data with ID {0}!", TargetID));
			}

			return outcome;
		}

		protected abstract U GetValue();
	}
}
