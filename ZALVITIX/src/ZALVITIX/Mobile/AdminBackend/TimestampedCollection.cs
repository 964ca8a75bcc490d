/*
 * Pairs a collection with the timestamp used to decide which copy of the data is the newest.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.AdminBackend
{
    public class TimestampedCollection<T>
    {
        public IEnumerable<T> Collection { get; set; }
        public Timestamp Timestamp { get; set; }
    }
}
