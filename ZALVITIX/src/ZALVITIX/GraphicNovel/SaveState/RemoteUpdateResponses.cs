/*
 * JsonResponse wraps raw reply text that the save-state controller parses. When a remote update
 * fails with InvalidTimestampException, the controller refreshes that book from the server.
 */
using System;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class JsonResponse
    {
        public JsonResponse(string jsonString)
        {
            JsonString = jsonString;
        }

        public string JsonString { get; private set; }
    }

    public class InvalidTimestampException : Exception
    {
        public InvalidTimestampException()
        {
        }
    }
}
