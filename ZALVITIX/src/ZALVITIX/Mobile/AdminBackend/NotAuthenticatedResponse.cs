/*
 * Fixed API response used when a request is not sent because authentication is missing. It always
 * reports errors and a connection error, carries no body, and holds the message as a one-element
 * JSON array in ErrorsJsonString.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Mobile.AdminBackend
{
    public class NotAuthenticatedResponse : IRemoteApiResponse
    {
        public bool IsNoInternetResponse => false;
        public bool IsConnectionErrorResponse => true;
        public bool HasErrors => true;
        public string JsonString { get { return null; } }
        public string ErrorsJsonString { get; private set; }

        private NotAuthenticatedResponse(string message)
        {
            ErrorsJsonString = new JArray(message).ToString();
        }

        /// <summary>
        /// The constructor is private, so this factory is the only way to create one.
        /// </summary>
        public static NotAuthenticatedResponse WithMessage(string message)
        {
            return new NotAuthenticatedResponse(message);
        }
    }
}
