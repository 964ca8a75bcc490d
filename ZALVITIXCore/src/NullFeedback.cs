/*
 * Placeholder feedback whose Apply only logs an error. It changes no marker and raises no feedback
 * event.
 */
using UnityEngine;

namespace ZALVITIX.Core
{
    public class NullFeedback : IFeedback
    {
        public string ID
        {
            get;
            private set;
        }

        public NullFeedback(string id)
        {
            ID = id;
        }

        public NullFeedback() : this(null)
        {}

        public void Apply()
        {
            Debug.LogErrorFormat("{0} does not implement {1}(). You probably need to register a deserializer for a new feedback type.", GetType().Name, nameof(Apply));
        }
    }
}
