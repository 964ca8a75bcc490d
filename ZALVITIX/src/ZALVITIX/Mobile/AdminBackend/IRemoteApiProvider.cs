/*
 * Reports remote API availability and authentication, with events for availability changes and for
 * authentication.
 */
using System;

namespace ZALVITIX.Mobile.AdminBackend
{
    public interface IRemoteApiProvider
    {
        bool IsAvailable { get; }
        bool IsAuthenticated { get; }

        event Action<bool> ChangedAvailability;

        event Action Authenticated;
    }
}
