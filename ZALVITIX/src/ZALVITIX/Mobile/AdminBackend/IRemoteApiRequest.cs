/*
 * Declares a prepared remote request that sends itself and passes the response to a callback.
 */
using System;

namespace ZALVITIX.Mobile.AdminBackend
{
    public interface IRemoteApiRequest
    {
        void Send( Action<IRemoteApiResponse> callback );
    }
}
