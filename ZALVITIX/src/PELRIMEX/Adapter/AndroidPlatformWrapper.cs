/*
 * Singleton Unity component that forwards requests to the current Android activity through
 * AndroidJavaObject calls and receives the replies. Most requests go through one Java method,
 * httpRequest, with an API path from PlatformAPI, the JSON body and the name of the C# method to
 * call back. Uploads, downloads, the evaluate view and image sharing or saving call their own Java
 * methods, also passing a callback method name. Each callback logs the reply and passes it to
 * PlatformInterfactUtils.ParsePlatformJsonStr along with the static promise that
 * AndroidPlatformInterface stored just before the request. Because only names cross to Java,
 * callback methods must keep their exact names.
 */
using UnityEngine;
using ZALVITIX.Core;
using AOT;
using ZALVITIX.GraphicNovel.PELRIMEX;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovel.Utils;
using RSG;

namespace PELRIMEX.Adapter
{
    public class AndroidPlatformWrapper : MonoBehaviour
    {
        private static AndroidPlatformWrapper _instance;
        public static AndroidPlatformWrapper Instance
        {
            get
            {
                // Created lazily: the first access builds a GameObject named
                // AndroidPlatformWrapper, attaches this component and marks it DontDestroyOnLoad,
                // so it and its Java handle survive scene loads. Unity's == null is also true for
                // a destroyed object, so a destroyed instance is rebuilt on the next access.
                if (_instance == null)
                {
                    GameObject go = new GameObject("AndroidPlatformWrapper");
                    _instance = go.GetOrAddComponent<AndroidPlatformWrapper>();
                    DontDestroyOnLoad(go);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Signature shared by the callbacks: one string carrying the reply JSON.
        /// </summary>
        public delegate void CallbackDelegate(string str);

        /// <summary>
        /// Handle to UnityPlayer.currentActivity, fetched in Awake; every Java call in this class
        /// goes through it, so none may run before Awake.
        /// </summary>
        private AndroidJavaObject _javaObject;

        /// <summary>
        /// These are Java class, field and method names resolved through JNI when each call is
        /// made, so a misspelt name only fails at that call.
        /// </summary>
        private readonly string AndroidJavaClassName = "com.unity3d.player.UnityPlayer";

        private readonly string AndroidActivityName = "currentActivity";

        private readonly string HttpRequestMethodName = "httpRequest";

        private readonly string StartNextChapterMethodName = "StartNextChapter";

        private readonly string ShowPlatformMethodName = "ShowPlatform";

        private readonly string UploadFilesMethodName = "UploadFiles";

        private readonly string DownloadFilesMethodName = "DownloadFiles";

        private readonly string ShowEvaluateViewMethodName = "ShowEvaluateView";

        /// <summary>
        /// Each promise property is set by AndroidPlatformInterface right before the matching
        /// request and read by the callback when the reply arrives.
        /// </summary>
        public static Promise<JsonResponse> GetUserDataPromise { get; set; }
        public static Promise<JsonResponse> SetUserDataPromise { get; set; }
        public static Promise<JsonResponse> ShareURLPromise { get; set; }
        public static Promise<JsonResponse> ShareImagePromise { get; set; }
        public static Promise<JsonResponse> SaveImagePromise { get; set; }
        public static Promise<JsonResponse> StatisticsReportPromise { get; set; }

        void Awake()
        {
            // Awake runs as soon as the component is added inside Instance, so the activity handle
            // is ready before Instance first returns.
            var unityPlayer = new AndroidJavaClass(AndroidJavaClassName);
            _javaObject = unityPlayer.GetStatic<AndroidJavaObject>(AndroidActivityName);
        }

        private void CallPlatformInterface(string url, string jsonStr, CallbackDelegate callback)
        {
            // Only callback.Method.Name is sent, not the delegate, so Java must find the callback
            // by that name, and renaming a callback method breaks the reply path. A null callback
            // throws here, before anything is logged or sent.
            var cbFuncName = callback.Method.Name;
            Debug.LogFormat("CallPlatformInterface url:{0}, Json:{1}, cbFunc:{2}", url, jsonStr, cbFuncName);
            _javaObject.Call(HttpRequestMethodName, url, jsonStr, cbFuncName);
        }

        private void AVGPlatformShow(bool bChapterCompleted)
        {
            // Neither navigation call passes a callback name, so no reply comes back and no
            // promise is involved.
            _javaObject.Call(ShowPlatformMethodName, bChapterCompleted);
        }

        private void AVGStartNextChapter()
        {
            _javaObject.Call(StartNextChapterMethodName);
        }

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

        public void Platform_GetBookState(string jsonStr)
        {
            CallPlatformInterface(PlatformAPI.GetBookState, jsonStr, PlatformCallback_GetBookState);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private void PlatformCallback_GetBookState(string jsonStr)
        {
            Debug.Log("PlatformCallback_GetBookState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, GetBookStatePromise);
        }

        public void Platform_GetCallPhoneState(string jsonStr)
        {
            CallPlatformInterface(PlatformAPI.ALDELIXGameDedult, jsonStr, PlatformCallback_GetCallPhoneState);
        }

        public void Platform_UploadFiles(string jsonStr)
        {
            // Calls the Java UploadFiles method directly rather than httpRequest; this literal
            // must match the name of PlatformCallback_UploadFiles below.
            string cbFuncName = "PlatformCallback_UploadFiles";
            _javaObject.Call(UploadFilesMethodName, jsonStr, cbFuncName);
        }

        /// <summary>
        /// Public, like the other callbacks named by literals, and it settles whatever promise the
        /// UploadFiles property holds at that moment.
        /// </summary>
        public void PlatformCallback_UploadFiles(string jsonStr)
        {
            Debug.Log("PlatformCallback_GetCallPhoneState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, UploadFiles);
        }

        public void Platform_DownloadFiles(string jsonStr)
        {
            string cbFuncName = "PlatformCallback_DownloadFiles";
            _javaObject.Call(DownloadFilesMethodName, jsonStr, cbFuncName);
        }

        public void PlatformCallback_DownloadFiles(string jsonStr)
        {
            Debug.Log("PlatformCallback_DownloadFiles:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, DownloadFiles);
        }

        public void Platform_ShowEvaluateView()
        {
            string cbFuncName = "PlatformCallback_ShowEvaluateView";
            // No request body is sent, only the callback name.
            _javaObject.Call(ShowEvaluateViewMethodName, cbFuncName);
        }

        public void PlatformCallback_ShowEvaluateView(string jsonStr)
        {
            Debug.Log("PlatformCallback_DownloadFiles:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, ShowEvaluateView);
        }

        public void PlatformCallback_GetCallPhoneState(string jsonStr)
        {
            Debug.Log("PlatformCallback_GetCallPhoneState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, BuyCallPhonePromise);
        }

        public void Platform_SaveBookState(string jsonStr)
        {
            // The callback is passed as a method group, so the name PlatformCallback_SaveBookState
            // is what reaches Java.
            CallPlatformInterface(PlatformAPI.SaveBookState, jsonStr, PlatformCallback_SaveBookState);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private void PlatformCallback_SaveBookState(string jsonStr)
        {
            Debug.Log("PlatformCallback_SaveBookState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, SaveBookStatePromise);
        }

        public void Platform_SaveChapterState(string jsonStr)
        {
            CallPlatformInterface(PlatformAPI.SaveChapterState, jsonStr, PlatformCallback_SaveChapterState);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private void PlatformCallback_SaveChapterState(string jsonStr)
        {
            Debug.Log("PlatformCallback_SaveChapterState:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, SaveChapterStatePromise);
        }

        public void Platform_BackToNative(bool bChapterCompleted)
        {
            // Logs the flag, then asks Java's ShowPlatform to bring the native screens back,
            // forwarding bChapterCompleted unchanged.
            Debug.Log("Platform_BackToNative completed:" + bChapterCompleted);
            AVGPlatformShow(bChapterCompleted);
        }

        public void Platform_StartNextChapter()
        {
            Debug.Log("Platform_StartNextChapter:");
            AVGStartNextChapter();
        }

        public void Platform_PurchaseSelectOption(string jsonStr)
        {
            CallPlatformInterface(PlatformAPI.PurchaseSelectOption, jsonStr, PlatformCallback_PurchaseSelectOption);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private void PlatformCallback_PurchaseSelectOption(string jsonStr)
        {
            Debug.Log("PlatformCallback_PurchaseSelectOption:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, PurchaseSelectOptionPromise);
        }

        public void Platform_FinishChapter(string jsonStr)
        {
            CallPlatformInterface(PlatformAPI.FinishChapter, jsonStr, PlatformCallback_FinishChapter);
        }

        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        private void PlatformCallback_FinishChapter(string jsonStr)
        {
            Debug.Log("PlatformCallback_FinishChapter:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, FinishChapterPromise);
        }

        public void Platform_SendPlayData(string jsonStr)
        {
            CallPlatformInterface(PlatformAPI.PlayData, jsonStr, PlatformCallback_SendPlayData);
        }

        private void PlatformCallback_SendPlayData(string jsonStr)
        {
            Debug.Log("PlatformCallback_SendPlayData:" + jsonStr);
            PlatformInterfactUtils.ParsePlatformJsonStr(jsonStr, SendPlayDataPromise);
        }

        public void ShareImage(string imagePath)
        {
            // Calls the Java method ALDELIXShareImage with the path and the callback name
            // ShareImageCallback, which must stay the name of the method below.
            var cbFuncName = "ShareImageCallback";
            _javaObject.Call("ALDELIXShareImage", imagePath, cbFuncName);
        }

        private void ShareImageCallback(string responseJson)
        {
            Debug.Log("ShareImageCallback:" + responseJson);
            PlatformInterfactUtils.ParsePlatformJsonStr(responseJson, ShareImagePromise);
        }

        public void SaveImage(string imagePath)
        {
            var cbFuncName = "SaveImageCallback";
            // Same shape as ShareImage but calls ALDELIXSaveImage with an extra null argument
            // after the callback name; the reply settles SaveImagePromise.
            _javaObject.Call("ALDELIXSaveImage", imagePath, cbFuncName, null);
        }

        private void SaveImageCallback(string responseJson)
        {
            Debug.Log("SaveImageCallback:" + responseJson);
            PlatformInterfactUtils.ParsePlatformJsonStr(responseJson, SaveImagePromise);
        }
    }
}
