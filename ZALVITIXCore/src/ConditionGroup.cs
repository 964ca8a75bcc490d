/*
 * Combines conditions, resolved by ID, into one result using And or Or logic. The IDs are turned
 * into conditions on the first IsMet call and the resolved list is cached, so later changes to the
 * condition source are not seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.Core
{
	public class ConditionGroup : IConditionGroup
	{
		public enum ConditionGroupType
		{
			And,
			Or,
		}

		private List<ICondition> _conditions;
		private List<string> _conditionIds;

		private readonly Func<string, ICondition> _getCondition;

		public string ID { get; private set; }

		public string TypeName { get { return GetType().ToString(); } }

		public IEnumerable<ICondition> Conditions { get { return _conditions; } }

        public ConditionGroupType GroupType { get; private set; }

		public ConditionGroup(string id, List<string> conditionIds, ConditionGroupType type, Func<string, ICondition> getCondition)
		{
			ID = id;
			// The ID list is kept by reference, so edits to it made before the first IsMet are
			// seen.
			_conditionIds = conditionIds;
			_getCondition = getCondition;
			GroupType = type;
		}

		public bool IsMet()
		{
			if (Conditions == null)
			{
				LoadConditions();
			}

			switch (GroupType)
			{
				case ConditionGroupType.And:
					// TrueForAll stops at the first false. An empty list counts as met, including
					// one where every ID failed to resolve, while Or over an empty list is not
					// met.
					return _conditions.TrueForAll(c => c.IsMet());
				case ConditionGroupType.Or:
					return _conditions.Any(c => c.IsMet());
				default:
					throw new NotSupportedException("Unsupported ConditionGroupType in ConditionGroup.IsMet()");
			}
		}

		private void LoadConditions()
		{
			_conditions = new List<ICondition>(_conditionIds.Count);
			foreach (var id in _conditionIds)
			{
				// Resolved conditions are stored; unresolved IDs are skipped.
				var condition = _getCondition(id);
				if (condition == null)
				{
					Debug.LogWarning("ConditionGroup " + ID + " could not resolve condition " + id);
					continue;
				}
				_conditions.Add(condition);
			}
		}
    }
}
