using System;
using AdminServer;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Mobile.AdminBackend
{
    /// <summary>
    /// One log event to the admin backend. The response arrives later through the callback; when
    /// the backend cannot be reached it is a connection error response.
    /// </summary>
    public class AdminBackendRequest : IRemoteApiRequest
    {
        public AdminBackendRequest(string eventKey, JObject attributes)
        {
            EventKey = eventKey;
            Attributes = attributes;
        }

        public string EventKey { get; private set; }
        public JObject Attributes { get; private set; }

        public void Send(Action<IRemoteApiResponse> callback)
        {
            AdminBackendServer.Send(EventKey, Attributes.ToString(Formatting.None),
                (jsonString, errorsJsonString) => callback(new AdminBackendResponse(jsonString, errorsJsonString)));
        }

        public override string ToString()
        {
            return EventKey + " " + Attributes.ToString(Formatting.None);
        }
    }
}
