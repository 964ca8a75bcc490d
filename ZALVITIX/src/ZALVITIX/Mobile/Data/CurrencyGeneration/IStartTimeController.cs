/*
 * Loads the currency generation start time asynchronously and exposes it, with a settable switch
 * that makes local time return UTC now.
 */
using RSG;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
	public interface IStartTimeController
	{
        bool LocalTimeShouldReturnUtcNow { get; set; }

        StartTime CurrentStartTime { get; }

        IPromise GetStartTimeAsync();
	}
}
