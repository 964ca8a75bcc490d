/*
 * Turns a native reply JSON string into a PlatformResponse and uses it to settle a promise of
 * JsonResponse. DeserializePlatformJsonStr reads code, msg, requestUrl and, only on success, data;
 * ParsePlatformJsonStr resolves the promise with that data on the success code and rejects it with
 * the code, message and URL otherwise.
 */
using System;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.SaveState;
using RSG;
using UnityEngine;

namespace PELRIMEX.Adapter
{
    public static class PlatformInterfactUtils
    {
        public static void ParsePlatformJsonStr(string jsonStr, Promise<JsonResponse> promise)
        {
            // A null promise means no request of that kind is awaited; the reply is then only
            // logged as an error and not parsed.
            if (promise != null)
            {
                PlatformResponse response = DeserializePlatformJsonStr(jsonStr);
                if (response == null)
                {
                    promise.Reject(new Exception("Platform Response Error, empty response"));
                    return;
                }

                if (response.code == PlatformResponse.CODE_SUCCESS)
                {
                    // A success reply without data still resolves, with "{}" as the payload.
                    string UnityData = response.data != null ? response.data.ToString() : "{}";
                    JsonResponse jsonResponse = new JsonResponse(UnityData);

                    // Any exception from Resolve is caught and logged here, so it does not
                    // propagate back into the native callback.
                    try
                    {
                        promise.Resolve(jsonResponse);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex.ToString());
                    }
                }
                else
                {
                    // For example, a failed reply with code 5, msg "x" and no requestUrl yields a
                    // message with an empty url, code 5 and msg x.
                    string error_str = string.Format(
                        "Platform Response Error, \n url:{0}, \n code:{1}, \n msg{2}",
                        response.requestUrl != null ? response.requestUrl : string.Empty, response.code,
                        response.msg
                    );
                    Debug.LogError(error_str);
                    promise.Reject(new Exception(error_str));
                }

                // Clears only the local parameter; the static promise property passed in still
                // refers to the settled promise.
                promise = null;
            }
            else
            {
                Debug.LogError("ParsePlatformJsonStr: promise is null!");
            }
        }

        /// <summary>
        /// Returns null when the JSON is empty or has no values, and the caller then rejects the
        /// promise. Malformed text throws from JToken.Parse.
        /// </summary>
        public static PlatformResponse DeserializePlatformJsonStr(string jsonStr)
        {
            var json = JToken.Parse(jsonStr);
            if (json != null && json.HasValues)
            {
                var code = json.Value<int>("code");
                var msg = json.Value<string>("msg");

                JObject data = null;
                // data is read only for the success code, so an error reply's data never reaches
                // the caller.
                if (code == PlatformResponse.CODE_SUCCESS)
                {
                    data = json.Value<JObject>("data");
                }

                string requestURL = json.Value<string>("requestUrl");
                PlatformResponse res = new PlatformResponse();
                res.code = code;
                res.msg = msg;
                res.data = data;
                res.requestUrl = requestURL;
                return res;
            }

            Debug.LogError("ParsePlatformResponse: json parse error.");
            return null;
        }
    }
}
