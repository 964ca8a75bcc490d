/*
 * Sends a push deregistration request for a stored registration ID through the remote API and
 * turns the sender's callback into a promise. The promise resolves when the response arrives
 * without errors and is rejected otherwise.
 */
using System;
using RSG;
using UnityEngine;
using ZALVITIX.Mobile.AdminBackend;

namespace ZALVITIX.Mobile.PushNotifications
{
	public class AdminBackendPushNotificationDeregistrator
	{
		public AdminBackendPushNotificationDeregistrator(IRemoteApiRequestFactory requestFactory,
		                                                 IRemoteApiRequestSender requestSender)
		{
			_requestFactory = requestFactory;
			_requestSender = requestSender;
		}
	
		public IPromise DeregisterPushNotificationsAsync(string registrationID)
		{
	        Debug.LogFormat("{0}: Sending request with message = {1}", GetType().Name, registrationID);
	        
			// The promise is returned unsettled; HandleResponse settles it once the sender invokes
			// the callback.
			var promise = new Promise();
			var request = _requestFactory.CreatePushDeregistrationRequest(registrationID);
			_requestSender.Send(request,
                response => HandleResponse(response, promise));
			return promise;
		}

        private void HandleResponse(IRemoteApiResponse response, IPendingPromise promise)
		{
            // A null response and a response flagged with errors both reject with an exception
            // naming this class. The error JSON is appended as it is.
            if (response == null)
            {
				promise.Reject(new Exception(GetType().Name + ": response was null"));
				return;
            }
            
            if (response.HasErrors)
            {
				promise.Reject(new Exception(GetType().Name + ": response had error " + response.ErrorsJsonString));
            	return;
            }

			promise.Resolve();
			
		}

		private readonly IRemoteApiRequestFactory _requestFactory;
		private readonly IRemoteApiRequestSender _requestSender;
	
	}
	
	

}
