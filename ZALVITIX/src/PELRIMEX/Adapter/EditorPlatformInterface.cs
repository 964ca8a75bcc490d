/*
 * Implements the platform interface for the editor. Each request is sent as an HTTP form POST, and
 * the method returns an RSG promise that is settled when the reply arrives. Each public request
 * method builds a WWWForm with its own fields, starts the private Request coroutine through
 * UnityRuntime, and returns the promise at once, so callers must chain on it rather than read a
 * result. Request appends the access token (except for Login) and a debug flag. It then passes the
 * reply to PlatformInterfactUtils.ParsePlatformJsonStr, or rejects the promise with the transport
 * error. Native-only actions are only logged or answered with empty responses: showing the
 * platform, reporting data, starting the next chapter, and saving or sharing images.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

using ZALVITIX.GraphicNovel.PELRIMEX;
using ZALVITIX.GraphicNovel.SaveState;

namespace PELRIMEX.Adapter
{
	public class EditorPlatformInterface : IPlatformInterface
	{
        /// <summary>
        /// Base address that Request joins to each PlatformAPI endpoint name to form the full URL.
        /// </summary>
        private readonly string SvrURL = "http://203.0.113.10:8055/v1/";

        /// <summary>
        /// Returned by AccessToken whenever PlayerPrefs holds no value or an empty one for the key
        /// below.
        /// </summary>
        private static readonly string DefaultAccessToken = "YOUR_ACCESS_TOKEN";
        private static readonly string AccessToken_PrefKey = "AccessToken_PrefKey";
        /// <summary>
        /// Read from PlayerPrefs on every access. When the stored value is missing or empty, the
        /// default token is returned and also written back, so later reads find it stored. The
        /// setter writes straight through to PlayerPrefs.
        /// </summary>
        public static string AccessToken 
        {
            get{
                string curAccessToken = PlayerPrefs.GetString(AccessToken_PrefKey);
                if(string.IsNullOrEmpty(curAccessToken))
                {
                    curAccessToken = DefaultAccessToken;
                    PlayerPrefs.SetString(AccessToken_PrefKey, DefaultAccessToken);
                }
                return curAccessToken;
            }
            set{
                PlayerPrefs.SetString(AccessToken_PrefKey, value);
            }
        }

        private readonly string deviceID = "0A944C58-7F5A-4AEC-9BBF-D556D6D06EFC";

        public EditorPlatformInterface()
        {
        }

        /// <summary>
        /// Posts only gameId. The book state comes back inside the JsonResponse produced from the
        /// server reply.
        /// </summary>
        public IPromise<JsonResponse> GetBookStateAsyn(string bookID){
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            UnityRuntime.StartCoroutine(Request(PlatformAPI.GetBookState, form, p));
            return p;
        }

        /// <summary>
        /// Posts the title and both prices to PlatformAPI.ALDELIXGameDedult, the same endpoint used
        /// by UploadFiles, DownloadFiles and ShowEvaluateView.
        /// </summary>
        public IPromise<JsonResponse> BuyCallPhoneData(string title, int keyprice, int diaprice){
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("title", title); 
            form.AddField("keyPrice", keyprice); 
            form.AddField("diaPrice", diaprice); 
            UnityRuntime.StartCoroutine(Request(PlatformAPI.ALDELIXGameDedult, form, p));
            return p;
        }
        public IPromise<JsonResponse> UploadFiles(List<string> textPaths)
        {
            // Reads Count before anything else, so a null list throws here before any request is
            // started.
            Debug.Log("count==="+textPaths.Count);
            // The path list is serialized to JSON and passed through StringEncryption.DecryptDES,
            // and the result is sent as the single "file" field.
            string jsonString = FullSerializerAPI.Serialize(typeof(List<string>), textPaths, false, true);
            jsonString = StringEncryption.DecryptDES(jsonString, "");
            Debug.Log("str====="+jsonString);
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("file", jsonString); 
            UnityRuntime.StartCoroutine(Request(PlatformAPI.ALDELIXGameDedult, form, p));
            return p;
        }
        public IPromise<JsonResponse> DownloadFiles(Dictionary<string,List<string>> texts)
        {
            // The dictionary is handled the same way as in UploadFiles: serialized, passed through
            // DecryptDES, and posted as "file".
            string jsonString = FullSerializerAPI.Serialize(typeof(Dictionary<string,List<string>>), texts, false, true);
            jsonString = StringEncryption.DecryptDES(jsonString, "");
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("file", jsonString); 
            UnityRuntime.StartCoroutine(Request(PlatformAPI.ALDELIXGameDedult, form, p));
            return p;
        }

        public IPromise<JsonResponse> ShowEvaluateView()
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            // Posts an empty "file" field; the only other fields are the access_token and debug
            // fields that Request adds.
            form.AddField("file",string.Empty); 
            UnityRuntime.StartCoroutine(Request(PlatformAPI.ALDELIXGameDedult, form, p));
            return p;
        }

        public IPromise<JsonResponse> PurchaseSelectOption(string bookID, string chapterID, string optionID, string premiumID, int cost,int cost1,string currency,string currency1){
            // The log shows cost and currency, but only the four ID fields are posted. cost1 and
            // currency1 are neither logged nor sent.
            Debug.LogFormat("PurchaseSelectOption({0}, {1}, {2}, {3}, {4}, {5})", bookID, chapterID, optionID, premiumID, cost, currency);
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            form.AddField("chapterId", chapterID);
            // optionID is posted under the name optionType, and premiumID under optionId.
            form.AddField("optionType", optionID);
            form.AddField("optionId", premiumID);
            UnityRuntime.StartCoroutine(Request(PlatformAPI.PurchaseSelectOption, form, p));
            return p;
        }

        public IPromise<JsonResponse> SaveBookStateAsync(string bookStateJsonString, string bookID)
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            form.AddField("state", bookStateJsonString);
            Debug.LogFormat("SaveBookStateAsync, bookID:{0}, state:{1}", bookID, bookStateJsonString);
            UnityRuntime.StartCoroutine(Request(PlatformAPI.SaveBookState, form, p));
            return p;
        }
        /// <summary>
        /// bookTimestamp is accepted to match the interface but is not sent.
        /// </summary>
        public IPromise<JsonResponse> SaveChapterStateAsync(string chapterStateJsonString, string chapterID, string bookID, Timestamp bookTimestamp)
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            form.AddField("chapterId", chapterID);
            form.AddField("state", chapterStateJsonString);
            Debug.LogFormat("SaveChapterStateAsync, bookID:{0}, chapterID:{1}, state:{2}", bookID, chapterID, chapterStateJsonString);
            UnityRuntime.StartCoroutine(Request(PlatformAPI.SaveChapterState, form, p));
            return p;
        }
        public void ShowPlatform(bool bChapterCompleted = false)
        {
            // Hides the loading blocker if one exists, so the editor is not left blocked; nothing
            // else happens because there is no native view to return to.
            var loading = LoadingBlocker.Instance;
            
            if (loading != null)
                loading.Hide(true);
            Debug.Log("ShowPlatform do nothing in Editor, completed:" + bChapterCompleted);
        }
        public void DataReport(string eventID, string eventParam, string eventValue, string extra)
        {
            Debug.Log("DataReport do nothing in Editor.");
        }
        /// <summary>
        /// Login is the one endpoint that Request posts without access_token.
        /// </summary>
        public IPromise<JsonResponse> Login(string openID, string sessionID, string userID, int from)
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("openid", openID);
            form.AddField("sessionid", sessionID);
            form.AddField("userid", userID);
            // from is sent as its decimal string, e.g. 2 becomes "2".
            form.AddField("from", from.ToString());

            UnityRuntime.StartCoroutine(Request(PlatformAPI.Login, form, p));
            return p;
        }

        public IPromise<JsonResponse> StartChapter(string bookID, string chapterID)
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            form.AddField("chapterId", chapterID);

            UnityRuntime.StartCoroutine(Request(PlatformAPI.StartChapter, form, p));
            return p;
        }

        public IPromise<JsonResponse> RestartChapter(string bookID, string chapterID)
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            form.AddField("chapterId", chapterID);

            UnityRuntime.StartCoroutine(Request(PlatformAPI.RestartChapter, form, p));
            return p;
        }

        public IPromise<JsonResponse> FinishChapter(string bookID, string chapterID)
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            form.AddField("chapterId", chapterID);

            UnityRuntime.StartCoroutine(Request(PlatformAPI.FinishChapter, form, p));
            return p;
        }

        public IPromise<JsonResponse> SendPlayData(string bookID, int playTime, int clickCount)
        {
            var p = new Promise<JsonResponse>();
            var form = new WWWForm();
            form.AddField("gameId", bookID);
            form.AddField("playTime", playTime);
            // clickCount is posted under the field name clickNum.
            form.AddField("clickNum", clickCount);
            Debug.LogFormat("SendPlayData, bookID:{0}, playTime:{1}, clickCount:{2}", bookID, playTime, clickCount);

            UnityRuntime.StartCoroutine(Request(PlatformAPI.PlayData, form, p));
            return p;
        }

        public void StartNextChapter()
        {
            Debug.Log("StartNextChapter do nothing in Editor");
        }
        /// <summary>
        /// Resolves at once with an empty JsonResponse, so handlers chained on the promise run
        /// immediately and no image is saved.
        /// </summary>
        public IPromise<JsonResponse> SaveImage(string imagePath)
        {
            var p = new Promise<JsonResponse>();
            var response = new JsonResponse(string.Empty);
            p.Resolve(response);
            return p;
        }
        /// <summary>
        /// Same as SaveImage: resolves at once with an empty response, and nothing is shared.
        /// </summary>
        public IPromise<JsonResponse> ShareImage(string imagePath)
        {
            var p = new Promise<JsonResponse>();
            var response = new JsonResponse(string.Empty);
            p.Resolve(response);
            return p;
        }

        #region Http Request
        /// <summary>
        /// StartCoroutine runs this body up to the yield during the caller's call, so the form
        /// fields are complete before the caller gets the promise back. The promise is settled
        /// once, on either branch, after the transfer ends.
        /// </summary>
        private IEnumerator Request(string url, WWWForm form, Promise<JsonResponse> promise)
        {
            string realUrl = SvrURL + url;
            // The endpoint name is compared by string value with PlatformAPI.Login, so every other
            // endpoint gets access_token, read from PlayerPrefs at this moment.
            if(!url.Equals(PlatformAPI.Login))
            {
                form.AddField("access_token", EditorPlatformInterface.AccessToken);
            }
            // Every request, Login included, carries debug=test.
            form.AddField("debug", "test");
            Debug.LogFormat("RequestURL:{0}", url);
            WWW postRequest = new WWW(realUrl, form);

            yield return postRequest;
            // An empty error means the transfer succeeded. The body and the promise are then
            // handed to ParsePlatformJsonStr.
            if (string.IsNullOrEmpty(postRequest.error))
            {
                Debug.LogFormat("Request ({0}) Recv:{1}", url, postRequest.text);
                PlatformInterfactUtils.ParsePlatformJsonStr(postRequest.text, promise);
            }
            else
            {
                Debug.LogError("Request Error:" + postRequest.error);
                // Transport failures reject with an Exception carrying WWW's error text, so
                // callers see them through their Catch handlers.
                promise.Reject(new Exception(postRequest.error));
            }
        }
        #endregion
    }
}
