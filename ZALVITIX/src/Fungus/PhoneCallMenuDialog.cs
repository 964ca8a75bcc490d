namespace Fungus
{
	/// <summary>
	/// The menu dialog that shows the player's choices during a phone call.
	/// </summary>
	public class PhoneCallMenuDialog : MenuDialog
	{
	}
}
