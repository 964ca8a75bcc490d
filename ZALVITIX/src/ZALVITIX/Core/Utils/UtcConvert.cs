using System;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Converts between UTC dates and milliseconds since the Unix epoch.
    /// </summary>
    public static class UtcConvert
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long DateTimeToMilliseconds(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        public static DateTime MillisecondsToDateTime(long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds);
        }
    }
}
