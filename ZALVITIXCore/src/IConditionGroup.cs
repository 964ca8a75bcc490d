using System.Collections.Generic;

namespace ZALVITIX.Core {
    /// <summary>
    /// A group of conditions is a condition, too
    /// </summary>
    public interface IConditionGroup : ICondition {
        /// <summary>
        /// Collection of conditions belonging to this group
        /// </summary>
        /// <value>List of the conditions of this group</value>
        IEnumerable<ICondition> Conditions { get; }
    }
}
