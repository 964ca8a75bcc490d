/*
 * Calls a natively linked function with a URL, an empty JSON string and a static callback, then
 * logs whatever string the native side passes back.
 */
using System.Runtime.InteropServices;
using AOT;
namespace PELRIMEX.Test
{
    public class TestPlatformInterface
    {
        public delegate void CallbackDelegate(string str);
        
        [DllImport("__Internal",EntryPoint = "AVGCFunction")]
        static extern void AVGCFunction(string url, string json, CallbackDelegate callBack = null);
        /// <summary>
        /// The static field keeps the delegate handed to native code referenced between calls.
        /// </summary>
        static CallbackDelegate callbackMethod;
        public static void CallPlatformInterface(string url)
        {
            UnityEngine.Debug.Log(string.Format("CallPlatformInterface, url:{0}",url));

            var tempUrl = url;
            string json = string.Empty;
            if (callbackMethod == null)
            {
                callbackMethod = PlatformCallback;
            }

            AVGCFunction(tempUrl, json, callbackMethod);
        }

        /// <summary>
        /// Marks this static method as callable from native code on ahead-of-time compiled
        /// platforms.
        /// </summary>
        [MonoPInvokeCallback(typeof(CallbackDelegate))]
        static void PlatformCallback(string jsonStr)
        {
            if (jsonStr == null)
            {
                UnityEngine.Debug.LogError("PlatformCallback return null.");
                return;
            } 
            
            UnityEngine.Debug.Log("PlatformCallback Str:" + jsonStr);
        }
    }
}
