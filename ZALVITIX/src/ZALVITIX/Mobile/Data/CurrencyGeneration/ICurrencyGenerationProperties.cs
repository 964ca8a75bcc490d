/*
 * Holds the generation settings, seconds per generated currency and a soft cap, with an event that
 * passes the updated properties.
 */
using System;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
	public interface ICurrencyGenerationProperties
	{
		double LengthOfTimeInSecondsToGeneratedCurrency { get; }

		int CurrencyGenerationSoftCap { get; }

		event Action<ICurrencyGenerationProperties> UpdatedProperties;
	}
}
