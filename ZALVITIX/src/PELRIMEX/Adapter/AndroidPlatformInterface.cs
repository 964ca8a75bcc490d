/*
 * Implements the game's platform interface on Android by packing each request's arguments into a
 * JSON string and handing it to the AndroidPlatformWrapper singleton. For requests that expect a
 * reply, a new promise is first stored in a matching static property on the wrapper, then the
 * wrapper call is made, and that stored promise is returned. The wrapper's callback later settles
 * whatever promise that property holds. Login, StartChapter and RestartChapter return promises
 * that are already rejected, StartNextChapter and ShowPlatform wait for no reply, and DataReport
 * only logs.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovel.Utils;
using ZALVITIX.Core.Utils;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq ;
using RSG;

namespace PELRIMEX.Adapter
{
    public class AndroidPlatformInterface : ZALVITIX.GraphicNovel.PELRIMEX.IPlatformInterface
    {
        /// <summary>
        /// Captured once from AndroidPlatformWrapper.Instance, which creates the wrapper's
        /// GameObject on first access, so constructing this class also brings the wrapper into
        /// existence.
        /// </summary>
        private AndroidPlatformWrapper _platformWrapper;
        
        // Constructors
        public AndroidPlatformInterface()
        {
            _platformWrapper = AndroidPlatformWrapper.Instance;
        }

        /// <summary>
        /// The promise is rejected before it is returned, so a caller's Then handlers never run and
        /// its Catch handler receives the exception; none of the parameters is read.
        /// </summary>
        public IPromise<JsonResponse> Login(string openID, string sessionID, string userID, int from)
        {
            Promise<JsonResponse> _pms = new Promise<JsonResponse>();
            _pms.Reject(new Exception("AndroidPlatformInterface->Login: No Implement."));
            return _pms;
        }

       public IPromise<JsonResponse> StartChapter(string bookID, string chapterID)
       {
            Promise<JsonResponse> _pms = new Promise<JsonResponse>();
            _pms.Reject(new Exception("AndroidPlatformInterface->StartChapter: No Implement."));
            return _pms;
       }

       public IPromise<JsonResponse> RestartChapter(string bookID, string chapterID)
       {
            Promise<JsonResponse> _pms = new Promise<JsonResponse>();
            _pms.Reject(new Exception("AndroidPlatformInterface->RestartChapter: No Implement."));
            return _pms;
        }

       public IPromise<JsonResponse> FinishChapter(string bookID, string chapterID)
       {
            // The promise must be stored before the platform call because the wrapper's callback
            // reads FinishChapterPromise when the reply arrives. A later FinishChapter call
            // replaces it, and the reply then settles the newer promise; every reply-bearing
            // method below follows the same order.
            AndroidPlatformWrapper.FinishChapterPromise = new Promise<JsonResponse>();
            JObject jsonObj = new JObject();
            // Every request body built here that carries a book ID sends it under the key gameId.
            jsonObj.Add("gameId", bookID);
            jsonObj.Add("chapterId", chapterID);
            _platformWrapper.Platform_FinishChapter(jsonObj.ToString());
            return AndroidPlatformWrapper.FinishChapterPromise;
       }

        public IPromise<JsonResponse> GetBookStateAsyn(String bookID)
        {
            AndroidPlatformWrapper.GetBookStatePromise = new Promise<JsonResponse>();
            JObject jsonObj = new JObject();
            jsonObj.Add("gameId", bookID);
            _platformWrapper.Platform_GetBookState(jsonObj.ToString());
            return AndroidPlatformWrapper.GetBookStatePromise;
        }

        /// <summary>
        /// Sends the title and the two prices under keyPrice and diaPrice through
        /// Platform_GetCallPhoneState; the reply settles BuyCallPhonePromise.
        /// </summary>
        public IPromise<JsonResponse> BuyCallPhoneData(string title, int keyprice, int diaprice)
        {
            AndroidPlatformWrapper.BuyCallPhonePromise = new Promise<JsonResponse>();
            JObject jsonObj = new JObject();
            jsonObj.Add("title", title);
            jsonObj.Add("keyPrice", keyprice);
            jsonObj.Add("diaPrice", diaprice);

            _platformWrapper.Platform_GetCallPhoneState(jsonObj.ToString());
            return AndroidPlatformWrapper.BuyCallPhonePromise;
        }

        public IPromise<JsonResponse> UploadFiles(List<string> textPaths)
        {
            // The list is serialized by FullSerializerAPI, the string is passed through
            // StringEncryption.DecryptDES, and only that result is sent. The promise is stored
            // after this but still before the platform call, which is all the callback needs.
            string jsonStr = FullSerializerAPI.Serialize(typeof(List<string>), textPaths, false, true);
            jsonStr = StringEncryption.DecryptDES(jsonStr, "");
            AndroidPlatformWrapper.UploadFiles = new Promise<JsonResponse>();
            _platformWrapper.Platform_UploadFiles(jsonStr);
            return AndroidPlatformWrapper.UploadFiles;
        }

        public IPromise<JsonResponse> DownloadFiles(Dictionary<string, List<string>> texts)
        {
            // Same sequence as UploadFiles, applied to a map from string keys to string lists, and
            // settled through the DownloadFiles property.
            string jsonStr = FullSerializerAPI.Serialize(typeof(Dictionary<string, List<string>>), texts, false, true);
            jsonStr = StringEncryption.DecryptDES(jsonStr, "");
            AndroidPlatformWrapper.DownloadFiles = new Promise<JsonResponse>();
            _platformWrapper.Platform_DownloadFiles(jsonStr);
            return AndroidPlatformWrapper.DownloadFiles;
        }

        public IPromise<JsonResponse> ShowEvaluateView()
        {
            AndroidPlatformWrapper.ShowEvaluateView = new Promise<JsonResponse>();
            _platformWrapper.Platform_ShowEvaluateView();
            return AndroidPlatformWrapper.ShowEvaluateView;
        }

        public IPromise<JsonResponse> SaveBookStateAsync(string bookStateJsonString, string bookID)
        {
            AndroidPlatformWrapper.SaveBookStatePromise = new Promise<JsonResponse>();
            JObject jsonObj = new JObject();
            jsonObj.Add("gameId", bookID);
            // The book state is added as a plain string value, so it travels as escaped text
            // inside the outer JSON rather than as a nested object.
            jsonObj.Add("state", bookStateJsonString);
            _platformWrapper.Platform_SaveBookState(jsonObj.ToString());
            return AndroidPlatformWrapper.SaveBookStatePromise;
        }

        public IPromise<JsonResponse> SaveChapterStateAsync(string chapterStateJsonString, string chapterID,
            string bookID, Timestamp bookTimestamp)
        {
            AndroidPlatformWrapper.SaveChapterStatePromise = new Promise<JsonResponse>();
            JObject jsonObj = new JObject();
            jsonObj.Add("gameId", bookID);
            jsonObj.Add("chapterId", chapterID);
            jsonObj.Add("state", chapterStateJsonString);
            _platformWrapper.Platform_SaveChapterState(jsonObj.ToString());
            return AndroidPlatformWrapper.SaveChapterStatePromise;
        }

        /// <summary>
        /// No promise is involved: the Java side is told to move on and nothing here waits for an
        /// answer.
        /// </summary>
        public void StartNextChapter()
        {
            _platformWrapper.Platform_StartNextChapter();
        }

        public void ShowPlatform(bool bChapterCompleted = false)
        {
            // The null-conditional skips this when no LoadingBlocker exists; any overlay is hidden
            // before control goes back to the native side with the completion flag.
            LoadingBlocker.Instance?.Hide(true);
            _platformWrapper.Platform_BackToNative(bChapterCompleted);
        }

        public void DataReport(string eventID, string eventParam, string eventValue, string extra)
        {
            // All four arguments are ignored.
            UnityEngine.Debug.Log("DataReport do nothing on Android.");
        }

        public IPromise<JsonResponse> PurchaseSelectOption(string bookID, string chapterID, string optionID,
            string premiumID, int cost, int cost1, string currency, string currency1)
        {
            // optionID is sent under optionType and premiumID under optionId. The body is written
            // with Formatting.None as a compact string, while the other bodies here use the
            // parameterless ToString().
            AndroidPlatformWrapper.PurchaseSelectOptionPromise = new Promise<JsonResponse>();
            JObject jsonObj = new JObject();
            jsonObj.Add("gameId", bookID);
            jsonObj.Add("chapterId", chapterID);
            jsonObj.Add("optionType", optionID);
            jsonObj.Add("optionId", premiumID);
            jsonObj.Add("cost", cost);
            jsonObj.Add("cost1", cost1);
            jsonObj.Add("currency", currency);
            jsonObj.Add("currency1", currency1);

            _platformWrapper.Platform_PurchaseSelectOption(jsonObj.ToString(Formatting.None));
            return AndroidPlatformWrapper.PurchaseSelectOptionPromise;
        }

        public IPromise<JsonResponse> SendPlayData(string bookID, int playTime, int clickCount)
        {
            AndroidPlatformWrapper.SendPlayDataPromise = new Promise<JsonResponse>();
            JObject jsonObj = new JObject();
            jsonObj.Add("gameId", bookID);
            // playTime and clickCount are sent as numbers under playTime and clickNum.
            jsonObj.Add("playTime", playTime);
            jsonObj.Add("clickNum", clickCount);
            _platformWrapper.Platform_SendPlayData(jsonObj.ToString());
            return AndroidPlatformWrapper.SendPlayDataPromise;
        }


        public IPromise<JsonResponse> SaveImage(string imagePath)
        {
            AndroidPlatformWrapper.SaveImagePromise = new Promise<JsonResponse>();
            // Image requests go through AndroidPlatformWrapper.Instance, the same singleton held
            // in _platformWrapper, and pass the path straight through without a JSON body.
            AndroidPlatformWrapper.Instance.SaveImage(imagePath);
            return AndroidPlatformWrapper.SaveImagePromise;
        }

        public IPromise<JsonResponse> ShareImage(string imagePath)
        {
            AndroidPlatformWrapper.ShareImagePromise = new Promise<JsonResponse>();
            AndroidPlatformWrapper.Instance.ShareImage(imagePath);
            return AndroidPlatformWrapper.ShareImagePromise;
        }
    }
}
