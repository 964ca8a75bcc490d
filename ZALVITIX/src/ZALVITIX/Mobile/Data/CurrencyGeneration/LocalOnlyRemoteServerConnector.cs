/*
 * Stands in for a start-time server by echoing the given start time in an unsuccessful response,
 * so StartTimeController always falls back to its locally saved time.
 */
using RSG;
using UnityEngine;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
    public class LocalOnlyRemoteServerConnector : IStartTimeRemoteServerConnector
    {
        private readonly bool _isDebug;

        public LocalOnlyRemoteServerConnector(bool isDebug = false)
        {
            _isDebug = isDebug;
        }

        public IPromise<StartTimeServerResponse> SendRemoteServerStartTimeAsync(StartTime startTime)
        {
            DebugLog("{0}: GETTING FALSE RESPONSE", GetType().Name);
            // WasSuccessful is false, which sends HandleResolvedPromise down the local fallback
            // path.
            var response = new StartTimeServerResponse(startTime, "Returning Sent Time", false);
            
            // The promise is resolved before it is returned to the caller.
            var promise = new Promise<StartTimeServerResponse>();
            promise.Resolve(response);
            promise.WithName("SendRemoteServerStartTimeAsync");
				
            return promise;
        }

        private void DebugLog(string message, params object[] args)
        {
            if (_isDebug)
            {
                Debug.LogFormat(message, args);
            }
        }
    }
}
