/*
 * Holds the type-name strings grouped by kind: asset components, asset properties, story
 * components, messages, options and triggers. Matching is by exact string value, so renaming a
 * constant is harmless but changing its value changes which data it matches.
 */
namespace ZALVITIX.GraphicNovel.IO
{
	public static class JsonTypes
	{
		public static class AssetComponents
		{
			public const string GraphicNovelCharacter = "graphic-novel-character";
			public const string GraphicNovelCharacterFace = "graphic-novel-character-face";
			public const string GraphicNovelLocation = "graphic-novel-location";
			public const string GraphicNovelSettings = "graphic-novel-settings";
			public const string PhoneContact = "phone-contact";
		}

		public static class AssetProperties
		{
			public const string AssetInput = "asset-input";
			public const string Emotion = "emotion";
			public const string LocationZone = "zone";
			/// <summary>
			/// The value is phone-contact-avatar, which differs from the constant name.
			/// </summary>
			public const string CharacterAvatar = "phone-contact-avatar";
		}

		public static class Components
		{
			public const string GraphicNovel = "graphic-novel";
			public const string GraphicNovelTextChoice = "graphic-novel-text-choice";
			public const string GraphicNovelImageChoice = "graphic-novel-image-choice";
			public const string Input = "input";
			public const string CustomizationChoice = "customization-choice";
			public const string InstantMessage = "messenger";
			/// <summary>
			/// Each phone call component identifier is two type names joined by a slash; for
			/// example, PhoneCallHangUp pairs phone-call-dialogue with phone-call-choice.
			/// </summary>
			public const string PhoneCallStart = "phone-call-incoming/phone-call-choice";
			public const string PhoneCallDialogue = "phone-call-dialogue/phone-call-dialogue";
			public const string PhoneCallChoice = "phone-call-choice/phone-call-choice";
			public const string PhoneCallHangUp = "phone-call-dialogue/phone-call-choice";
			/// <summary>
			/// This constant and PhoneCallChoice share the phone-call-choice first segment and
			/// differ only in the second.
			/// </summary>
			public const string PhoneCallChoiceQuestion = "phone-call-choice/phone-call-dialogue";
		}

		public static class Messages
		{
			public const string LocationTransition = "location";

			public const string MessengerDialogue = "messenger-dialogue";
			public const string MessengerNarrative = "messenger-narrative";
			public const string MessengerNotification = "messenger-notification";
			public const string MessengerImage = "messenger-image";
			public const string MessengerSfx = "messenger-sfx";
			public const string MessengerMusicPlay = "messenger-music-play";
			public const string MessengerMusicStop = "messenger-music-stop";

			/// <summary>
			/// This has the same name as Components.PhoneCallDialogue but a different value, so
			/// references must state the nested class.
			/// </summary>
			public const string PhoneCallDialogue = "phone-call-dialogue";
			public const string PhoneCallSfx = "phone-call-sfx";
			public const string PhoneCallMusicPlay = "phone-call-music-play";
			public const string PhoneCallMusicStop = "phone-call-music-stop";

			public const string FullImage = "fullscreen-image";
		}

		public static class Options
		{
			public const string Customization = "customization";
			public const string PickUp = "pick-up";
			public const string HangUp = "hang-up";
		}

		/// <summary>
		/// Options.HangUp and Triggers.HangUp hold the same hang-up string, so the string alone
		/// cannot tell which of the two was meant.
		/// </summary>
		public static class Triggers
		{
			public const string HangUp = "hang-up";
		}
	}
}
