/*
 * Collects backwards navigators and declares an event for a back navigation that none of them
 * handled.
 */
using System;

namespace ZALVITIX.Mobile
{
	public interface IBackwardsNavigationController
	{
		event Action UnhandledBackwardsNavigationEvent;
		void RegisterBackwardsNavigator( IBackwardsNavigator backwardsNavigator );
	}
}
