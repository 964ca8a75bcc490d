/*
 * Holds the PlayerPrefs key for the key generation start time. The value spells out the namespace
 * and nested class path, which makes a clash with other keys unlikely.
 */
namespace ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration
{
	public static class KeyGenerationConstants
	{
		public static class LivePlayerPrefsKeys
		{
			public const string StartTime = "ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration.KeyGenerationConstants.LivePlayerPrefsKeys.KeyGenerationStartTime";
		}
	}
}
