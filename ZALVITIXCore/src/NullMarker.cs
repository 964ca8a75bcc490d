/*
 * Placeholder marker carrying only an ID and a title, with no value. A cast to IMarker<T>
 * therefore yields null for it.
 */
using UnityEngine;

namespace ZALVITIX.Core
{
    public class NullMarker : IMarker
    {
        public string ID
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        public NullMarker(string id, string title)
        {
			ID = id;
			Title = title;
        }

        public NullMarker() : this(null, null)
        {}
    }
}
