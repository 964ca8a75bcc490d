/*
 * Exposes the seconds left until currency is next generated and whether generation is running,
 * plus a way to refresh the timer.
 */
namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
	public interface ICurrencyGenerationController
	{
        double SecondsRemainingUntilCurrencyIsGenerated { get; }
        bool IsGeneratingCurrency { get; }

		void RefreshTimer();
	}
}
