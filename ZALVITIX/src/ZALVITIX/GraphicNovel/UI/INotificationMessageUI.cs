/*
 * Declares a notification view that shows a title and a message, and can hide and reset.
 */
namespace ZALVITIX.GraphicNovel.UI
{
	public interface INotificationMessageUI
	{
		void Show( string titleText, string messageText );
		void Hide();
		void Reset();
	}
}
