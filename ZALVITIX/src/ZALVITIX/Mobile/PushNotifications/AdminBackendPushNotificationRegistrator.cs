/*
 * Registers a device token with the backend and resolves a promise with the registration ID read
 * from the reply. The request goes out through the injected factory and sender. HandleResponse
 * rejects on a null response, on reported errors, or when the reply carries no usable
 * registrationId, each time through RejectPromise.
 */
using System;
using RSG;
using UnityEngine;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Mobile.PushNotifications
{
	public class AdminBackendPushNotificationRegistrator
	{
		public AdminBackendPushNotificationRegistrator(IRemoteApiRequestFactory requestFactory,
		                                               IRemoteApiRequestSender requestSender)
		{
			_requestFactory = requestFactory;
			_requestSender = requestSender;
		}

		public IPromise<string> RegisterPushNotificationsAsync(string deviceToken)
		{
            Debug.LogFormat("{0}: Sending request for device id = {1}", GetType().Name, deviceToken);
            
            var promise = new Promise<string>();
			var request = _requestFactory.CreatePushRegistrationRequest(deviceToken);
			_requestSender.Send(request, 
                response => HandleResponse(response, promise));
			return promise;
		}
		
		private void HandleResponse(IRemoteApiResponse response, IPendingPromise<string> promise)
		{
            if (response == null)
            {
                RejectPromise(promise, "Response was null.");
                return;
            }
            
            if (response.HasErrors)
            {
                RejectPromise(promise, response.ErrorsJsonString);
            	return;
            }

			var registrationId = ReadRegistrationIdFromResponseJson(response.JsonString);
            
            // A null, empty or whitespace ID is treated as a failure, so callers never receive a
            // blank ID.
            if (string.IsNullOrWhiteSpace(registrationId))
            {
                RejectPromise(promise, "Empty registration ID in response JSON.");
                return;
            }
            
            promise.Resolve(registrationId);
		}

        private void RejectPromise(IPendingPromise<string> promise, string error)
        {
            // Every rejection message starts with the same prefix, followed by the error JSON or a
            // short reason.
            promise.Reject(new Exception("Error registering push notifications: " + error));
        }
        
        /// <summary>
        /// Reads the top-level registrationId value from the reply as a string.
        /// </summary>
        private string ReadRegistrationIdFromResponseJson(string jsonString)
        {
	        var json = JToken.Parse(jsonString);
	        return json.Value<string>("registrationId");
		}
		
		private readonly IRemoteApiRequestFactory _requestFactory;
		private readonly IRemoteApiRequestSender _requestSender;
		
	}
}
