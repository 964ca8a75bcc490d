/*
 * Implements the platform interface on iOS by forwarding requests to native functions on
 * IOSPlatformWrapper. Each method returns a promise kept in a static field of that wrapper, one
 * field per request kind. Most request methods store a fresh promise in their field, build a
 * JObject of arguments, call the matching native function with it as a string, and return that
 * same field. Login, StartChapter and RestartChapter are not forwarded and return promises that
 * are already rejected. StartNextChapter, ShowPlatform and DataReport call the wrapper directly
 * and return nothing.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

using ZALVITIX.GraphicNovel.PELRIMEX;

namespace PELRIMEX.Adapter
{
    public class IOSPlatformInterface : IPlatformInterface
    {
        private static readonly string WaitingResponseStr = "IsWaitingResponse";

        public IOSPlatformInterface() { }
        /// <summary>
        /// Ignores promise and always runs noWaitingAction at once. As a result, each call of a
        /// given kind overwrites the wrapper's stored promise for that kind, even if the earlier
        /// one is still pending; a caller holding the earlier promise keeps its own reference.
        /// </summary>
        private void IsWaitingResponse<T>(Promise<T> promise, System.Action noWaitingAction)
        {
            noWaitingAction();
            return;
        }

        public IPromise<JsonResponse> Login(string openID, string sessionID, string userID, int from)
        {
            var p = new Promise<JsonResponse>();
            // Rejects synchronously, so a chained Catch runs straight away.
            p.Reject(new Exception("IOSPlatformInterface->Login: No Implement."));
            return p;
        }

        public IPromise<JsonResponse> StartChapter(string bookID, string chapterID)
        {
            var p = new Promise<JsonResponse>();
            p.Reject(new Exception("IOSPlatformInterface->StartChapter: No Implement."));
            return p;
        }

        public IPromise<JsonResponse> RestartChapter(string bookID, string chapterID)
        {
            var p = new Promise<JsonResponse>();
            p.Reject(new Exception("IOSPlatformInterface->RestartChapter: No Implement."));
            return p;
        }

        public IPromise<JsonResponse> FinishChapter(string bookID, string chapterID)
        {
            // The lambda runs before the return below, so the value returned is the promise just
            // created, not an older one.
            IsWaitingResponse(IOSPlatformWrapper.FinishChapterPromise, () =>
            {
                IOSPlatformWrapper.FinishChapterPromise = new Promise<JsonResponse>();
                var js = new JObject();
                js.Add("gameId", bookID);
                js.Add("chapterId", chapterID);
                // Arguments cross to native code as a JSON object string holding gameId and
                // chapterId.
                IOSPlatformWrapper.Platform_FinishChapter(js.ToString());
            });
            return IOSPlatformWrapper.FinishChapterPromise;
        }

        public IPromise<JsonResponse> GetBookStateAsyn(string bookID)
        {
            IsWaitingResponse(IOSPlatformWrapper.GetBookStatePromise, () =>
            {
                IOSPlatformWrapper.GetBookStatePromise = new Promise<JsonResponse>();
                var js = new JObject();
                js.Add("gameId", bookID);
                IOSPlatformWrapper.Platform_GetBookState(js.ToString());
            });
            return IOSPlatformWrapper.GetBookStatePromise;
        }

        public IPromise<JsonResponse> BuyCallPhoneData(string title, int keyprice, int diaprice)
        {
            IsWaitingResponse(IOSPlatformWrapper.BuyCallPhonePromise, () =>
            {
                IOSPlatformWrapper.BuyCallPhonePromise = new Promise<JsonResponse>();
                var js = new JObject();
                js.Add("title", title);
                js.Add("keyPrice", keyprice);
                js.Add("diaPrice", diaprice);
                // Calls Platform_GetCallPhoneState, with the prices under keyPrice and diaPrice.
                IOSPlatformWrapper.Platform_GetCallPhoneState(js.ToString());
            });
            return IOSPlatformWrapper.BuyCallPhonePromise;
        }

        public IPromise<JsonResponse> UploadFiles(List<string> textPaths)
        {

            // Serializing, DecryptDES and both logs run on every call before the waiting check.
            // The lambda then captures the resulting string and sends it unchanged.
            string jsonString = FullSerializerAPI.Serialize(typeof(List<string>), textPaths, false, true);
            jsonString = StringEncryption.DecryptDES(jsonString, "");
            Debug.Log("UploadFiles  Count===="+textPaths.Count);
            Debug.Log("UploadFiles===="+jsonString);

            // IOSPlatformWrapper.UploadFiles here is the promise field for this request kind, not
            // a method.
            IsWaitingResponse(IOSPlatformWrapper.UploadFiles, () =>
            {
                IOSPlatformWrapper.UploadFiles = new Promise<JsonResponse>();
                IOSPlatformWrapper.Platform_UploadFiles(jsonString);
            });
            return IOSPlatformWrapper.UploadFiles;
        }

        public IPromise<JsonResponse> DownloadFiles(Dictionary<string,List<string>> texts)
        {
            // Prepared the same way as UploadFiles, then sent through Platform_DownloadFiles with
            // its own promise field.
            string jsonString = FullSerializerAPI.Serialize(typeof(Dictionary<string,List<string>>), texts, false, true);
            jsonString = StringEncryption.DecryptDES(jsonString, "");
            
            Debug.Log("DownloadFiles===" + jsonString);
            IsWaitingResponse(IOSPlatformWrapper.DownloadFiles, () =>
            {
                IOSPlatformWrapper.DownloadFiles = new Promise<JsonResponse>();
                IOSPlatformWrapper.Platform_DownloadFiles(jsonString);
            });
            return IOSPlatformWrapper.DownloadFiles;
        }

        public IPromise<JsonResponse> ShowEvaluateView()
        {
            Debug.Log("iso=====ShowEvaluateView");

            IsWaitingResponse(IOSPlatformWrapper.ShowEvaluateView, () =>
            {
                IOSPlatformWrapper.ShowEvaluateView = new Promise<JsonResponse>();
                // Takes no arguments; the native side receives only the call itself.
                IOSPlatformWrapper.Platform_ShowEvaluateView();
            });
            return IOSPlatformWrapper.ShowEvaluateView;
        }

        public IPromise<JsonResponse> SaveBookStateAsync(string bookStateJsonString, string bookID)
        {
            IsWaitingResponse(IOSPlatformWrapper.SaveBookStatePromise, () =>
            {
                IOSPlatformWrapper.SaveBookStatePromise = new Promise<JsonResponse>();
                var js = new JObject();
                js.Add("gameId", bookID);
                js.Add("state", bookStateJsonString);
                IOSPlatformWrapper.Platform_SaveBookState(js.ToString());
            });
            return IOSPlatformWrapper.SaveBookStatePromise;
        }

        /// <summary>
        /// bookTimestamp is not forwarded to native code.
        /// </summary>
        public IPromise<JsonResponse> SaveChapterStateAsync(string chapterStateJsonString, string chapterID, string bookID, Timestamp bookTimestamp)
        {
            IsWaitingResponse(IOSPlatformWrapper.SaveChapterStatePromise, () =>
            {
                IOSPlatformWrapper.SaveChapterStatePromise = new Promise<JsonResponse>();
                var js = new JObject();
                js.Add("gameId", bookID);
                js.Add("chapterId", chapterID);
                js.Add("state", chapterStateJsonString);

                IOSPlatformWrapper.Platform_SaveChapterState(js.ToString());
            });
            return IOSPlatformWrapper.SaveChapterStatePromise;
        }

        public void StartNextChapter()
        {
            // Returns no promise, so nothing the native side does in reply reaches this code
            // through here.
            IOSPlatformWrapper.Platform_StartNextChapter();
        }
        public void ShowPlatform(bool bChapterCompleted = false)
        {
            // Hides the loading blocker before handing control back to native code, passing
            // whether the chapter was completed.
            var loading = LoadingBlocker.Instance;

            if (loading != null)
                loading.Hide(true);
            IOSPlatformWrapper.Platform_BackToNative(bChapterCompleted);
        }
        public void DataReport(string eventID, string eventParam, string eventValue, string extra)
        {
            // The four strings go to the wrapper unchanged, with no JSON packing.
            IOSPlatformWrapper.DataReport(eventID, eventParam, eventValue, extra);
        }

        public IPromise<JsonResponse> PurchaseSelectOption(string bookID, string chapterID, string optionID, string premiumID, int cost, int cost1, string currency, string currency1)
        {
            // Unlike the editor version, every cost and currency argument is forwarded. optionID
            // goes as optionType and premiumID as optionId.
            IsWaitingResponse(IOSPlatformWrapper.PurchaseSelectOptionPromise, () =>
            {
                IOSPlatformWrapper.PurchaseSelectOptionPromise = new Promise<JsonResponse>();
                var js = new JObject();
                js.Add("gameId", bookID);
                js.Add("chapterId", chapterID);
                js.Add("optionType", optionID);
                js.Add("optionId", premiumID);
                js.Add("cost", cost);
                js.Add("cost1", cost1);
                js.Add("currency", currency);
                js.Add("currency1", currency1);
                // Uses Formatting.None, whereas the other methods call the parameterless ToString.
                IOSPlatformWrapper.Platform_PurchaseSelectOption(js.ToString(Formatting.None));
            });
            return IOSPlatformWrapper.PurchaseSelectOptionPromise;
        }

        public IPromise<JsonResponse> SendPlayData(string bookID, int playTime, int clickCount)
        {

            IsWaitingResponse(IOSPlatformWrapper.SendPlayDataPromise, () =>
            {
                IOSPlatformWrapper.SendPlayDataPromise = new Promise<JsonResponse>();
                var js = new JObject();
                js.Add("gameId", bookID);
                js.Add("playTime", playTime);
                js.Add("clickNum", clickCount);
                IOSPlatformWrapper.Platform_SendPlayData(js.ToString());
            });
            return IOSPlatformWrapper.SendPlayDataPromise;
        }

        public IPromise<JsonResponse> SaveImage(string imagePath)
        {
            // Sets the field without going through IsWaitingResponse. The effect is the same,
            // since that helper always runs its action.
            IOSPlatformWrapper.SaveImagePromise = new Promise<JsonResponse>();
            IOSPlatformWrapper.SaveImage(imagePath);
            return IOSPlatformWrapper.SaveImagePromise;
        }
        public IPromise<JsonResponse> ShareImage(string imagePath)
        {
            // Like SaveImage, a fresh promise replaces any earlier one before the native call.
            IOSPlatformWrapper.ShareImagePromise = new Promise<JsonResponse>();
            IOSPlatformWrapper.ShareImage(imagePath);
            return IOSPlatformWrapper.ShareImagePromise;
        }
    }
}
