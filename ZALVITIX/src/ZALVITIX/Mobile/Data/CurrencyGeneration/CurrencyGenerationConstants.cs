/*
 * Holds a shared float constant for currency generation, set to 1, with no unit stated in the
 * code.
 */
namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
	public static class CurrencyGenerationConstants
	{
		public const float LiveMinimumUpdateTimeInterval = 1f;
	}
}
