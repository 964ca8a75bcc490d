/*
 * Defines the start-time value saved in PlayerPrefs and exchanged with the server connector, plus
 * the response wrapper the connector returns. StartTime compares by value on both fields through
 * null-aware operators, which Equals and IEquatable route through.
 */
using System;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
    /// <summary>
    /// Serializable with public fields so JsonUtility can round-trip it in StartTimeController.
    /// </summary>
    [System.Serializable]
    public class StartTime : IEquatable<StartTime>
    {
        /// <summary>
        /// Milliseconds as produced by UtcConvert.DateTimeToMilliseconds; CurrencyGenerationUtils
        /// advances it in place.
        /// </summary>
        public long Value;
        public long ServerTimestamp;

        public StartTime()
        {
            Value = 0;
            // Defaults to -1; the local fallback in StartTimeController writes 0 instead.
            ServerTimestamp = -1;
        }
        public StartTime(long timeMs, long serverTimestamp)
        {
            Value = timeMs;
            ServerTimestamp = serverTimestamp;
        }
        public override string ToString()
        {
            return GetType().Name + ": Value(" + Value + ") ServerTimestamp(" + ServerTimestamp + ")";
        }

        public static bool operator == (StartTime value1, StartTime value2)
        {
            // The same reference, including both null, is equal; exactly one null is unequal;
            // otherwise both fields must match.
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }
            else if(ReferenceEquals(value1, null))
            {
                return ReferenceEquals(value2, null);
            }
            else if (ReferenceEquals(value2, null))
            {
                return false;
            }
            return value1.Value == value2.Value && value1.ServerTimestamp == value2.ServerTimestamp;
        }

        public static bool operator != (StartTime value1, StartTime value2)
        {
            return ! (value1 == value2);
        }

        public override bool Equals(object obj)
        {
            // An exact type match is required, so a derived instance never equals a base one.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            var startTime = obj as StartTime;
            return this == startTime;
        }

        public bool Equals(StartTime other)
        {
            return this == other;
        }
        public override int GetHashCode()
        {
            // XOR of both field hashes, consistent with ==, so equal instances hash alike.
            var hashCode = Value.GetHashCode() ^ ServerTimestamp.GetHashCode();
            return hashCode;
        }
    }

    public class StartTimeServerResponse
    {
        public StartTime StartTime;
        public string Message;
        public bool WasSuccessful;
      
        public StartTimeServerResponse(StartTime startTime, string message, bool wasSuccessful)
        {
            StartTime = startTime;
            Message = message;
            WasSuccessful = wasSuccessful;
        }
        /// <summary>
        /// Defaults to a null start time and an unsuccessful result, which StartTimeController
        /// handles through its fallback.
        /// </summary>
        public StartTimeServerResponse() : this(null, string.Empty, false)
        {

        }

        public override string ToString()
        {
            return GetType().Name + 
                ":\n" + 
                (StartTime != null ? StartTime.ToString() : "Start Time is null") +
                "\nMessage: " + Message + 
                "\nWasSuccessful: " + WasSuccessful.ToString();
        }
    }
}
