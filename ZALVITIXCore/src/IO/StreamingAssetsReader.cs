/*
 * Reads files from Unity's streaming assets location as text or bytes. A read can either wait
 * until a WWW request finishes, or run as a coroutine on UnityRuntime that hands the result to a
 * callback or a promise. Every path first maps the relative path to a URL with
 * UrlUtils.GetStreamingAssetsUrl. Only the byte promise path looks at the request's error and can
 * reject; the other paths pass on whatever text or bytes the request produced.
 */
using System;
using System.Collections;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    public static class StreamingAssetsReader
    {
        public static string ReadFileString(string relativePath)
        {
            var url = UrlUtils.GetStreamingAssetsUrl(relativePath);
            var www = new WWW(url);

            // Spins on isDone, so the caller does not get control back until the request has
            // finished. The error field is not consulted.
            while (!www.isDone)
            {
            }

            return www.text;
        }

        public static void ReadFileStringAsync(string relativePath, Action<string> onFinish)
        {
            UnityRuntime.StartCoroutine(ExecuteReadStringAsync(relativePath, onFinish));
        }

        /// <summary>
        /// Resolves with the request's text once it finishes. This path has no rejection branch, so
        /// read errors are not reported through the promise.
        /// </summary>
        public static IPromise<string> ReadFileStringAsync(string relativePath)
        {
            var promise = new Promise<string>();
            UnityRuntime.StartCoroutine(ExecuteReadStringAsync(relativePath, s => promise.Resolve(s)));

            return promise;
        }

        public static byte[] ReadFileBytes(string relativePath)
        {
            var url = UrlUtils.GetStreamingAssetsUrl(relativePath);
            using (var www = new WWW(url))
            {
                while (!www.isDone)
                {
                }

                return www.bytes;
            }
        }

        public static void ReadFileBytesAsync(string relativePath, Action<byte[]> onFinish)
        {
            UnityRuntime.StartCoroutine(ExecuteReadBytesAsync(relativePath, onFinish));
        }

        public static IPromise<byte[]> ReadFileBytesAsync(string relativePath)
        {
            var promise = new Promise<byte[]>();
            UnityRuntime.StartCoroutine(ExecuteReadBytesAsync(relativePath, promise));

            return promise;
        }

        private static IEnumerator ExecuteReadStringAsync(string relativePath, Action<string> onFinish)
        {
            var url = UrlUtils.GetStreamingAssetsUrl(relativePath);
            using (var www = new WWW(url))
            {
                // Yielding the WWW suspends the coroutine until the request is done. The using
                // block disposes the request only after the callback has returned.
                yield return www;

                // The callback is optional: with a null onFinish the text is read and then
                // dropped.
                onFinish?.Invoke(www.text);
            }
        }

        private static IEnumerator ExecuteReadBytesAsync(string relativePath, Action<byte[]> onFinish)
        {
            var url = UrlUtils.GetStreamingAssetsUrl(relativePath);
            using (var www = new WWW(url))
            {
                yield return www;

                onFinish?.Invoke(www.bytes);
            }
        }

        private static IEnumerator ExecuteReadBytesAsync(string relativePath, Promise<byte[]> promise)
        {
            var url = UrlUtils.GetStreamingAssetsUrl(relativePath);
            using (var www = new WWW(url))
            {
                yield return www;

                // A null or empty error string counts as success.
                if (string.IsNullOrEmpty(www.error))
                {
                    promise.Resolve(www.bytes);
                }
                else
                {
                    // The generic Unknown Error text gets an extra log suggesting the file is
                    // missing. Either way the promise is rejected with the error text appended.
                    if (www.error.Contains("Unknown Error"))
                    {
                        Debug.LogError("Unknown WWW error while reading episode ZIP: it probably doesn't exist");
                    }
                    promise.Reject(new Exception("Read error: " + www.error));
                }
            }
        }
    }
}
