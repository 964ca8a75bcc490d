using System.Collections.Generic;
using System.Text;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Request headers and error replies of the authoring portal's GraphQL endpoint.
    /// </summary>
    public static class GamebookPortalHelper
    {
        /// <summary>
        /// JSON content with the session cookie of a logged-in user.
        /// </summary>
        public static Dictionary<string, string> GetRequestHeaders(string cookie)
        {
            return new Dictionary<string, string>
            {
                {"content-type", "application/json"},
                {"cookie", cookie}
            };
        }

        /// <summary>
        /// The messages of a GraphQL "errors" array, one per line, or null when the reply has none.
        /// </summary>
        public static string ReadErrorFromResponse(string response)
        {
            JArray errors;
            try
            {
                errors = JToken.Parse(response).Value<JArray>("errors");
            }
            catch (System.Exception e)
            {
                return e.Message;
            }

            if (errors == null)
                return null;

            var builder = new StringBuilder();
            foreach (var error in errors)
                builder.AppendLine(error.Value<string>("message"));
            return builder.ToString();
        }
    }
}
