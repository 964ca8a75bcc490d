/*
 * Converts time elapsed since a start time into whole generation intervals, capped at the soft
 * cap, and moves the start time forward past them.
 */
using System;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
    public static class CurrencyGenerationUtils 
    {
        public static uint GetCurrencyGeneratedOffline(StartTime startTime, ICurrencyGenerationProperties properties)
        {
            var timeDifference = UtcConvert.DateTimeToMilliseconds(DateTime.UtcNow) - startTime.Value;
            // Returns 0 for a start time at or after now, or for a non-positive interval or cap.
            if (timeDifference > 0 && properties.LengthOfTimeInSecondsToGeneratedCurrency > 0 && properties.CurrencyGenerationSoftCap > 0)
            {
                var debtTime = properties.LengthOfTimeInSecondsToGeneratedCurrency * 1000;
                // Interval 60 s, 150,000 ms elapsed, cap 5: floor(2.5) gives 2, the start moves
                // forward 120,000 ms, and the 30,000 ms remainder counts toward the next interval.
                var debtAmount = Math.Min(Convert.ToInt32(Math.Floor(timeDifference/debtTime)), properties.CurrencyGenerationSoftCap);
                startTime.Value += (long)debtTime * debtAmount;

                return (uint)debtAmount;
            }
            return 0;
        }

    }
}
