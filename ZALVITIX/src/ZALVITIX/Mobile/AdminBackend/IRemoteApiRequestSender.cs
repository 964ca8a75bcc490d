/*
 * Sends a given remote request and hands its response to the callback.
 */
using System;

namespace ZALVITIX.Mobile.AdminBackend
{
	public interface IRemoteApiRequestSender
	{
		void Send( IRemoteApiRequest request, Action<IRemoteApiResponse> callback );
	}
}
