// Stand-in for BestHTTP's HTTPResponse (outside code): status and body of a finished request.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            // Takes finished values here; BestHTTP's response reads them from the connection.
            StatusCode = statusCode;
            Message = message ?? string.Empty;
            Data = data;
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304; } }

        public byte[] Data { get; private set; }

        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }
}
