/*
 * Keeps one instant in time as a UTC DateTime, so values made from local times, round-trip strings
 * or epoch milliseconds compare and hash alike. The constructor converts every input with
 * ToUniversalTime, which treats a DateTime of unspecified kind as local time. Strings go in and
 * out in the invariant culture with the "o" format; numbers go in and out as milliseconds from the
 * fixed UTC Epoch. All six operators go through the null-aware Compare, so null sorts below any
 * instance and two nulls are equal.
 */
using System;
using System.Globalization;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// A point in time in UTC, written as a round-trip ("o") string or as milliseconds since the
    /// Unix epoch.
    /// </summary>
    public class Timestamp : IComparable<Timestamp>
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public DateTime DateTime { get; private set; }

        public Timestamp(DateTime dateTime)
        {
            DateTime = dateTime.ToUniversalTime();
        }

        public static Timestamp UtcNow
        {
            get { return new Timestamp(DateTime.UtcNow); }
        }

        public static Timestamp FromRoundtripTimeString(string roundtripTime)
        {
            // AssumeUniversal reads a string without an offset as UTC, and AdjustToUniversal
            // returns a Utc-kind value, so the constructor's ToUniversalTime leaves it unchanged.
            return new Timestamp(DateTime.Parse(roundtripTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));
        }

        public static Timestamp FromEpochMs(long milliseconds)
        {
            return new Timestamp(Epoch.AddMilliseconds(milliseconds));
        }

        public string ToRoundtripTimeString()
        {
            return DateTime.ToString("o", CultureInfo.InvariantCulture);
        }

        public long ToEpochMs()
        {
            // The cast truncates toward zero: an instant 1.9 ms after the epoch gives 1, and one
            // 1.9 ms before it gives -1.
            return (long)(DateTime - Epoch).TotalMilliseconds;
        }

        public int CompareTo(Timestamp other)
        {
            // A null other ranks below this instance, the same order that Compare uses for a null
            // left side.
            return other == null ? 1 : DateTime.CompareTo(other.DateTime);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Timestamp;
            // DateTime equality compares ticks only, which is enough because every instance holds
            // UTC.
            return other != null && other.DateTime == DateTime;
        }

        public override int GetHashCode()
        {
            return DateTime.GetHashCode();
        }

        public override string ToString()
        {
            return ToRoundtripTimeString();
        }

        private static int Compare(Timestamp a, Timestamp b)
        {
            // The null left side is handled here so the operators never call CompareTo on null:
            // null < t is true, and null == null is true.
            if (ReferenceEquals(a, null)) return ReferenceEquals(b, null) ? 0 : -1;
            return a.CompareTo(b);
        }

        public static bool operator <(Timestamp a, Timestamp b) { return Compare(a, b) < 0; }
        public static bool operator >(Timestamp a, Timestamp b) { return Compare(a, b) > 0; }
        public static bool operator <=(Timestamp a, Timestamp b) { return Compare(a, b) <= 0; }
        public static bool operator >=(Timestamp a, Timestamp b) { return Compare(a, b) >= 0; }
        public static bool operator ==(Timestamp a, Timestamp b) { return Compare(a, b) == 0; }
        public static bool operator !=(Timestamp a, Timestamp b) { return Compare(a, b) != 0; }
    }
}
