/*
 * Holds the PlayerPrefs key used by the start time controller tests, namespaced by its full class
 * path.
 */
namespace ZALVITIX.Mobile.Data.CurrencyGeneration.Test
{
    public static class Constants
    {
        public const string StartTimeContollerPlayerPrefsKey = "ZALVITIX.Mobile.Data.CurrencyGeneration.Test.StartTimeContollerTests";
    }
}
