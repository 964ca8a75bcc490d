/*
 * Test connector that resolves at once with whatever Response is assigned; leaving it null or
 * unsuccessful drives StartTimeController to its local fallback.
 */
using UnityEngine;
using RSG;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration.Test
{
    public class TestRemoteServerConnector : IStartTimeRemoteServerConnector
    {
        public StartTimeServerResponse Response;

        public TestRemoteServerConnector() { }

        public IPromise<StartTimeServerResponse> SendRemoteServerStartTimeAsync(StartTime startTime)
        {
            Debug.LogFormat("{0}: GETTING RESPONSE = {1}" , GetType().Name, (Response == null ? "Null" : Response.ToString()));

            var promise = new Promise<StartTimeServerResponse>();
			promise.Resolve(Response);
			promise.WithName("SendRemoteServerStartTimeAsync");
            return promise;
        }
    }
}
