/*
 * Lists the app bar modes for screen and popup contexts, with Disabled as the last value.
 */
namespace ZALVITIX.GraphicNovelClient.UI
{
	public enum AppBarState
	{
		InGame,
		BookStore,
		Shop,
		Book,
		PopupDefault,
		PopupKeepCurrency,
		SecondaryScreen,
		PremiumChoice,
		OutOfKeys,
		OutOfDiamonds,
		ChapterReward,
		ChapterEnd,
		Disabled
	}
}
