/*
 * Bridges the game to native iOS code through P/Invoke into the app's own binary ("__Internal").
 * Most requests go through one entry point, AVGCFunction, as a route string from PlatformAPI plus
 * a JSON body and a callback, and the native side answers by calling that callback with a JSON
 * string. Each callback logs the reply and passes it, together with the static promise property
 * for that request, to PlatformInterfactUtils.ParsePlatformJsonStr, which resolves or rejects that
 * promise. The matching promise property therefore has to be set before the reply arrives; a null
 * one is only logged. Image sharing, image saving and data reporting use their own native
 * functions.
 */
using AOT;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.PELRIMEX;
using ZALVITIX.GraphicNovel.SaveState;
using RSG;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;

namespace PELRIMEX.Adapter
{
    /// <summary>
    /// All working members are static, and the native callbacks reach the rest of the game only
    /// through the static promise properties and CallBackDownLoad.
    /// </summary>
    public class IOSPlatformWrapper
    {
        private UnityAction<String> downloadFiles;
        /// <summary>
        /// Invoked with the raw reply JSON after the download reply has been handed to
        /// DownloadFiles; it is skipped when null.
        /// </summary>
        public static UnityAction<String> CallBackDownLoad;

        /// <summary>
        /// Signature of the single-string reply that native code hands back; methods passed under
        /// this type must be static and carry MonoPInvokeCallback so the AOT build can call them
        /// from native code.
        /// </summary>
        public delegate void CallbackDelegate(string str);

        /// <summary>
        /// Generic request entry point: url names the platform route, jsonStr is the request body,
        /// and callBack receives the reply JSON.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "AVGCFunction")]
        static extern void AVGCFunction(string url, String jsonStr, CallbackDelegate callBack = null);

        [DllImport("__Internal", EntryPoint = "AVGUploadFiles")]
        static extern void AVGUploadFiles(String paths, CallbackDelegate callBack = null);

        [DllImport("__Internal", EntryPoint = "AVGDownloadFiles")]
        static extern void AVGDownloadFiles(String paths, CallbackDelegate callBack = null);

        [DllImport("__Internal", EntryPoint = "AVGShowEvaluateView")]
        static extern void AVGShowEvaluateView(CallbackDelegate callBack = null);

        [DllImport("__Internal", EntryPoint = "AVGPlatformShow")]
        static extern void AVGPlatformShow(bool bChapterCompleted);

        [DllImport("__Internal", EntryPoint = "AVGStartNextChapter")]
        static extern void AVGStartNextChapter();

        /// <summary>
        /// These four bind to native functions with ALDELIX names, and where they report back they
        /// use the callback delegate type declared on PlatformAPI rather than the one in this
        /// class.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "ALDELIXShareURL")]
        static extern void ALDELIXShareURL(string title, string url, int type,
            PlatformAPI.CallbackDelegate callback);

        [DllImport("__Internal", EntryPoint = "ALDELIXShareImage")]
        static extern void ALDELIXShareImage(string imagePath, PlatformAPI.CallbackDelegate callback);

        [DllImport("__Internal", EntryPoint = "ALDELIXSaveImage")]
        static extern void ALDELIXSaveImage(string imagePath, PlatformAPI.CallbackDelegate callback);

        /// <summary>
        /// Takes no callback, so a report gets no reply and settles no promise.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "ALDELIXDataReport")]
        static extern void ALDELIXDataReport(string eventID, string eventParam, string eventValue, String extra);

        /// <summary>
        /// Logs the route and body before every generic request, giving a managed-side record of
        /// what was sent.
        /// </summary>
        static void CallPlatformInterface(string url, String jsonStr, CallbackDelegate callback)
        {
            Debug.LogFormat("CallPlatformInterface url:{0}, Json:{1}", url, jsonStr);
            IOSPlatformWrapper.AVGCFunction(url, jsonStr, callback);
        }


        #region Promise

        /// <summary>
        /// Each property is the promise that the reply of one request type settles; it must be
        /// assigned before the reply comes in, since the callback reads whatever instance the
        /// property holds at that moment.
        /// </summary>
        public static Promise<JsonResponse> GetBookStatePromise { get; set; }
        public static Promise<JsonResponse> BuyCallPhonePromise { get; set; }
        public static Promise<JsonResponse> UploadFiles { get; set; }
        public static Promise<JsonResponse> DownloadFiles { get; set; }
        public static Promise<JsonResponse> ShowEvaluateView { get; set; }

        public static Promise<JsonResponse> SaveBookStatePromise { get; set; }
        public static Promise<JsonResponse> SaveChapterStatePromise { get; set; }
        public static Promise<JsonResponse> PurchaseSelectOptionPromise { get; set; }
        public static Promise<JsonResponse> FinishChapterPromise { get; set; }
        public static Promise<JsonResponse> SendPlayDataPromise { get; set; }
        public static Promise<JsonResponse> GetUserDataPromise { get; set; }
        public static Promise<JsonResponse> SetUserDataPromise { get; set; }

        public static Promise<JsonResponse> ShareURLPromise { get; set; }
        public static Promise<JsonResponse> ShareImagePromise { get; set; }
        public static Promise<JsonResponse> SaveImagePromise { get; set; }
        public static Promise<JsonResponse> StatisticsReportPromise { get; set; }

        #endregion

        #region 获取游戏状态

        /// <summary>
        /// Sends under the GetBookState route; the reply later settles GetBookStatePromise through
        /// PlatformCallback_GetBookState.
        /// </summary>
        public static void Platform_GetBookState(String jsonStr)
        {
            CallbackDelegate callback = PlatformCallback_GetBookState;
            CallPlatformInterface(PlatformAPI.GetBookState, jsonStr, callback);
        }

        /// <summary>
        /// Runs when native code answers; the raw reply is logged before parsing, so it is visible
        /// even if parsing throws on malformed JSON.
        /// </summary>
        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_GetBookState(string jsonStr)
        {
            Debug.Log("PlatformCallback_GetBookState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, GetBookStatePromise);
        }

        #endregion

        #region 购买Option的回调

        /// <summary>
        /// Sends to the ALDELIXGameDedult route, but the reply goes to BuyCallPhonePromise.
        /// </summary>
        public static void Platform_GetCallPhoneState(String jsonStr)
        {
            CallbackDelegate callback = PlatformCallback_GetCallPhoneState;
            CallPlatformInterface(PlatformAPI.ALDELIXGameDedult, jsonStr, callback);
        }

        public static void Platform_UploadFiles(String jsonStr)
        {
        }

        public static void Platform_DownloadFiles(String jsonStr)
        {
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_GetCallPhoneState(string jsonStr)
        {
            Debug.Log("PlatformCallback_GetCallPhoneState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, BuyCallPhonePromise);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_UploadFiles(string jsonStr)
        {
            Debug.Log("PlatformCallback_GetCallPhoneState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, UploadFiles);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_DownloadFiles(string jsonStr)
        {
            Debug.Log("PlatformCallback_DownloadFiles:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, DownloadFiles);
            // The promise is settled first, then the raw JSON is also handed to the listener
            // whatever the reply code, unless parsing has thrown.
            if (CallBackDownLoad != null)
            {
                CallBackDownLoad(jsonStr);
            }
        }

        public static void Platform_ShowEvaluateView()
        {
        }


        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_ShowEvaluateView(string jsonStr)
        {
            Debug.Log("PlatformCallback_ShowEvaluateView:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, ShowEvaluateView);
        }

        #endregion


        // 保存书本状态
        public static void Platform_SaveBookState(String jsonStr)
        {
            // Same pattern as the book-state request, with the SaveBookState route and
            // SaveBookStatePromise.
            CallbackDelegate callback = PlatformCallback_SaveBookState;
            CallPlatformInterface(PlatformAPI.SaveBookState, jsonStr, callback);
        }


        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_SaveBookState(string jsonStr)
        {
            Debug.Log("PlatformCallback_SaveBookState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, SaveBookStatePromise);
        }

        //保存章节状态
        public static void Platform_SaveChapterState(String jsonStr)
        {
            CallbackDelegate callback = PlatformCallback_SaveChapterState;
            CallPlatformInterface(PlatformAPI.SaveChapterState, jsonStr, callback);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_SaveChapterState(string jsonStr)
        {
            Debug.Log("PlatformCallback_SaveChapterState:" + jsonStr);

            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, SaveChapterStatePromise);
        }

        // 返回平台
        public static void Platform_BackToNative(bool bChapterCompleted)
        {
            Debug.Log("Platform_BackToNative completed:" + bChapterCompleted);
        }

        // 继续下一章
        public static void Platform_StartNextChapter()
        {
            Debug.Log("Platform_StartNextChapter");
            // Fire-and-forget: no JSON body and no callback, so nothing is settled on the managed
            // side.
            AVGStartNextChapter();
        }

        // 购买选项
        public static void Platform_PurchaseSelectOption(String jsonStr)
        {
            CallbackDelegate callback = PlatformCallback_PurchaseSelectOption;
            CallPlatformInterface(PlatformAPI.PurchaseSelectOption, jsonStr, callback);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_PurchaseSelectOption(string jsonStr)
        {
            Debug.Log("PlatformCallback_PurchaseSelectOption:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, PurchaseSelectOptionPromise);
        }

        // 完成章节
        public static void Platform_FinishChapter(String jsonStr)
        {
            CallbackDelegate callback = PlatformCallback_FinishChapter;
            // The reply settles FinishChapterPromise through PlatformCallback_FinishChapter.
            CallPlatformInterface(PlatformAPI.FinishChapter, jsonStr, callback);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_FinishChapter(string jsonStr)
        {
            Debug.Log("PlatformCallback_FinishChapter:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, FinishChapterPromise);
        }

        /** 发送推广次数统计数据 */
        public static void Platform_SendPlayData(String jsonStr)
        {
            CallbackDelegate callback = PlatformCallback_SendPlayData;
            // Uses the PlayData route; the reply goes to SendPlayDataPromise.
            CallPlatformInterface(PlatformAPI.PlayData, jsonStr, callback);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void PlatformCallback_SendPlayData(string jsonStr)
        {
            Debug.Log("PlatformCallback_SendPlayData:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, SendPlayDataPromise);
        }

        /** 数据上报 */
        public static void DataReport(String eventID, String eventParam, String eventValue, String extra)
        {
            // Passes the four strings straight through, with no logging and no callback.
            ALDELIXDataReport(eventID, eventParam, eventValue, extra);
        }

        /**  分享图片(绘本采集等)*/
        public static void ShareImage(String imagePath)
        {
            // Wraps the callback in an explicit PlatformAPI.CallbackDelegate; the reply settles
            // ShareImagePromise.
            ALDELIXShareImage(imagePath, new PlatformAPI.CallbackDelegate(ShareImageCallback));
        }

        [MonoPInvokeCallback(typeof(PlatformAPI.CallbackDelegate))]
        private static void ShareImageCallback(String responseJson)
        {
            Debug.Log("ShareImageCallback:" + responseJson);
            PlatformInterfactUtils.ParsePlatformJsonStr(responseJson, ShareImagePromise);
        }

        /**  保存图片到相册*/
        public static void SaveImage(String imagePath)
        {
            // Same flow as ShareImage, with the reply settling SaveImagePromise.
            ALDELIXSaveImage(imagePath, new PlatformAPI.CallbackDelegate(SaveImageCallback));
        }

        [MonoPInvokeCallback(typeof(PlatformAPI.CallbackDelegate))]
        private static void SaveImageCallback(String responseJson)
        {
            Debug.Log("SaveImageCallback:" + responseJson);
            PlatformInterfactUtils.ParsePlatformJsonStr(responseJson, SaveImagePromise);
        }
    }
}
