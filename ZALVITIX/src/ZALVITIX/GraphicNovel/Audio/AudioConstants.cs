/*
 * Holds the IDs used for UI audio: the name of the master volume parameter, numbered UI channels,
 * and nested sound enums whose first member is pinned to 0.
 */
namespace ZALVITIX.GraphicNovel.Audio
{
	public static class AudioConstants
	{
		public const string MasterVolumeParameter = "MasterVolume";

		/// <summary>
		/// Channel names line up with the nested enums in UISounds, with Purchase beside
		/// PurchaseConfirmation.
		/// </summary>
		public enum UIChannels
		{
			Button = 0,
			Show = 1,
			Purchase = 2,
			Jingle = 3,
			CurrencyGenerated = 4,
		}

		public static class UISounds
		{
			/// <summary>
			/// Members after Press take implicit values counting up from 0, so inserting one
			/// mid-list renumbers every member after it.
			/// </summary>
			public enum Button
			{
				Press = 0,
				PressNegative,
				PressPositive,
				BuyDiamond,
				BuyKey,
				PinChapter,
				Restart,
				UseDiamond,
				UseKey,
				ToggleOn,
				ToggleOff,
				Confirm,
				ConfirmKeyChoice,
				PremiumOption,
				AnyOption,
				PopupPurchase,
				Premium,
			}

			public enum Show
			{
				Choice = 0,
				Image,
				Message,
				Notification,
				OverlayScreen,
				Popup,
				TutorialMessage,
			}

			public enum PurchaseConfirmation
			{
				Diamond = 0,
				Key,
			}

			public enum Jingle
			{
				SplashScreen = 0,
			}

			public enum CurrencyGenerated
			{
				Key = 0,
			}
		}
	}
}
