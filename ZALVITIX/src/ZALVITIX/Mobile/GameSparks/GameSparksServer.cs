/*
 * Remote API provider that always reports itself available and authenticated, and passes
 * availability and authentication changes to subscribers through two events.
 */
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks.Api;
using System;
using System.Security.Cryptography.X509Certificates;
using ZALVITIX.Core;

namespace ZALVITIX.Mobile.GameSparks
{
	public class GameSparksServer : IRemoteApiProvider
	{
		public bool IsAvailable => true;

		public bool IsAuthenticated => true;

		public event Action<bool> ChangedAvailability;
		public event Action Authenticated;

		private void OnGameSparksAvailable(bool available)
		{
			if (ChangedAvailability != null)
			{
				ChangedAvailability.Invoke(available);
			}
		}

		/// <summary>
		/// The user ID is not passed on; subscribers only learn that authentication happened.
		/// </summary>
		private void OnGameSparksAuthenticated(string userID)
		{
			if (Authenticated != null)
			{
				Authenticated.Invoke();
			}
		}
	}
}
