/*
 * Placeholder condition with an optional ID. Its IsMet always returns false, so anything gated on
 * it never passes.
 */
using UnityEngine;

namespace ZALVITIX.Core
{
    public class NullCondition : ICondition
    {
        public string ID
        {
            get;
            private set;
        }

        public NullCondition(string id)
        {
            ID = id;
        }

        public NullCondition() : this(null) { }

        public bool IsMet()
        {
            return false;
        }
    }
}
