/*
 * Tries to handle a back navigation and returns whether it did.
 */
namespace ZALVITIX.Mobile
{
	public interface IBackwardsNavigator
	{
		bool TryNavigateBackwards();
	}
}
