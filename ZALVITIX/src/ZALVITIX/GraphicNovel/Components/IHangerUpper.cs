/*
 * Declares a single-method hook that hangs up; it is handed to the phone UI through
 * SetActiveHangerUpper.
 */
namespace ZALVITIX.GraphicNovel.Components
{
	public interface IHangerUpper
	{
		void HangUp();
	}
}
