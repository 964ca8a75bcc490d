using RSG;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Requests for the same cleaned path share one download. Each caller gets its own promise, and
    /// all are settled together.
    /// </summary>
    public static class FileDownloader
    {
        /// <summary>
        /// Keyed by cleaned path, not URL. A second request for a path already in flight joins that
        /// download, and its own URL is never fetched.
        /// </summary>
        private static Dictionary<string, Queue<IPendingPromise>> _pendingPromises;

        public static IPromise DownloadFileAsync(string url, string downloadPath)
        {
            Promise result = new Promise();

            downloadPath = FileUtils.CleanFileUrl(downloadPath);
            var promiseQueue = GetPendingPromisesForPath(downloadPath);

            promiseQueue.Enqueue(result);

            //This is the first request for this path, start downloading
            //Otherwise, the other promise requests might still be downloading
            //So we'll let all of them resolve at the same time
            if (promiseQueue.Count == 1)
                StartDownload(url, downloadPath);

            return result;
        }

        private static void StartDownload(string url, string downloadPath)
        {
            if (IsRunningInEditMode())
            {
                //For edit mode (which thankfully always has its request downloaded quickly)
                //As opposed to play mode which has its co-routine executed async
                DownloadFileEditMode(url, downloadPath);
            }
            else
            {
                UnityRuntime.StartCoroutine(DownloadFileRuntimeAsync(url, downloadPath));
            }
        }

        private static IEnumerator DownloadFileRuntimeAsync(string url, string downloadPath)
        {
            using (UnityWebRequest www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET))
            {
                www.downloadHandler = new DownloadHandlerFile(downloadPath);

                var request = www.SendWebRequest();

                // Progress goes to every waiting promise each frame, including ones that joined
                // mid-download.
                while (!request.isDone)
                {
                    ReportProgressForPath(downloadPath, request.progress);
                    yield return null;
                }

                if (www.isHttpError || www.isNetworkError)
                {
                    RejectPendingPromisesForPath(downloadPath, new Exception(string.Format("Error downloading file from {0}: {1} ", url, www.error)));
                }
                else
                {
                    ResolvePendingPromisesForPath(downloadPath);
                }
            }
        }

        /// <summary>
        /// This is a separate method from DownloadFileRuntimeAsync because for some godforsaken reason Unity doesn't
        /// allow WebRequests outside of play mode.
        /// 
        /// So instead of using some clever methods to get around this limitation (and potentially let this be a singleton MonoBehaviour
        /// everywhere), we use the synchronous API in edit mode instead
        /// </summary>
        /// <param name="url"></param>
        /// <param name="downloadPath"></param>
        /// <returns></returns>
        private static void DownloadFileEditMode(string url, string downloadPath)
        {
            using (UnityWebRequest www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET))
            {
                www.downloadHandler = new DownloadHandlerFile(downloadPath);

                var request = www.SendWebRequest();

                // Blocks the calling thread until the request completes.
                while (!request.isDone) { }

                if (www.isHttpError || www.isNetworkError)
                {
                    RejectPendingPromisesForPath(downloadPath, new Exception(string.Format("Error downloading file from {0}: {1} ", url, www.error)));
                }
                else
                {
                    ResolvePendingPromisesForPath(downloadPath);
                }
            }
        }

        private static bool IsRunningInEditMode()
        {
            return Application.isEditor && !Application.isPlaying;
        }

        private static void ResolvePendingPromisesForPath(string path)
        {
            var promiseQueue = GetPendingPromisesForPath(path);
            while (promiseQueue.Count > 0)
            {
                promiseQueue.Dequeue().Resolve();
            }
        }

        private static void RejectPendingPromisesForPath(string path, Exception ex)
        {
            var promiseQueue = GetPendingPromisesForPath(path);

            while (promiseQueue.Count > 0)
            {
                promiseQueue.Dequeue().Reject(ex);
            }
        }

        private static void ReportProgressForPath(string path, float progress)
        {
            var promiseQueue = GetPendingPromisesForPath(path);

            foreach(var promise in promiseQueue)
            {
                promise.ReportProgress(progress);
            }
        }

        /// <summary>
        /// Lazily creates the map and the per-path queue; emptied queues stay in the map. There is
        /// no locking, so use it from one thread.
        /// </summary>
        private static Queue<IPendingPromise> GetPendingPromisesForPath(string path)
        {
            if (_pendingPromises == null)
                _pendingPromises = new Dictionary<string, Queue<IPendingPromise>>();

            if (!_pendingPromises.ContainsKey(path))
                _pendingPromises[path] = new Queue<IPendingPromise>();

            return _pendingPromises[path];
        }
    }
}
