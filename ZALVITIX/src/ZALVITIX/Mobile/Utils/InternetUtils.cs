/*
 * Checks whether the internet can be reached by opening a read stream to a URL within a time
 * limit. CanConnectToUrlAsync turns every failure, including a timeout from GetTaskWithTimeout,
 * into false. CheckAllUrls is a Unity coroutine that polls those tasks once per frame, tries the
 * URLs in order until one succeeds, and then reports the result through a callback. The Stopwatch
 * helpers are used only when isDebug is set and log how long the check took.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ZALVITIX.Mobile.Networking;
using UnityEngine;

using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Utils
{
    public static class InternetUtils
    {
        public const int DefaultTimeoutThresholdMs = 1500;
        public const float DefaultPollingInterval = 10f;

        public static IReadOnlyList<string> DefaultUrls => _defaultUrls;

        /// <summary>
        /// The single URL used when callers pass DefaultUrls to CheckAllUrls.
        /// </summary>
        private static IReadOnlyList<string> _defaultUrls = new string[]
        {
            "http://baidu.com",
        };

        public static async Task<bool> CanConnectToUrlAsync(string url, int timeoutMs = DefaultTimeoutThresholdMs, bool isDebug = false)
        {
            var timer = DebugTimer(isDebug);

            try
            {
                // The same timeoutMs goes to the client and to GetTaskWithTimeout, so the wait is
                // bounded even if the client itself does not stop in time.
                using (Stream stream = await new WebClientWithTimeout(timeoutMs)
                    .OpenReadTaskAsync(url)
                    .GetTaskWithTimeout(timeoutMs))
                {
                    // Timing starts only once the stream has been opened.
                    StartDebugTimer(isDebug, timer);
                    if (stream != null && stream.CanRead)
                    {
                        // The timer is stopped on this path before returning, so the shared stop
                        // after the catch blocks runs only on failure or when the stream cannot be
                        // read.
                        StopTimerDebugger(isDebug, timer);
                        return true;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                DebugUtils.DebugLog(isDebug, "InternetUtils: CanConnectToUrlAsync => Operation timed out");
            }
            catch (WebException webException)
            {
                DebugUtils.DebugLog(isDebug, "InternetUtils: CanConnectToUrlAsync => WebException thrown with message {0}\nURL: {1}", new object[] { webException, url });
            }
            catch (Exception ex)
            {
                // The catch-all means this method never throws, which lets CheckAllUrls read
                // Result without guarding it.
                DebugUtils.DebugLogException("InternetUtils: CanConnectToUrlAsync => Error thrown with message ", ex);
            }
            StopTimerDebugger(isDebug, timer);

            return false;
        }

        public static async Task<T> GetTaskWithTimeout<T>(this Task<T> task, int timeoutMs)
        {
            // The source also cancels itself after timeoutMs, which cancels the Delay task. That
            // task still counts as completed for WhenAny, so it wins when the real task is slower.
            var cancellationSource = new System.Threading.CancellationTokenSource(timeoutMs);

            Task result = await Task.WhenAny(
                task,
                Task.Delay(timeoutMs, cancellationSource.Token)
            );

            if (result == task)
            {
                // The Delay is cancelled once the real task has won, so the timer does not keep
                // running.
                cancellationSource.Cancel();
                // Awaiting again passes on the task's own result or exception.
                return await task;
            }
            else
            {
                // The original task is not cancelled and may still finish in the background. Its
                // result is simply ignored.
                throw new OperationCanceledException("Operation timed out.");
            }
        }

        private static Stopwatch DebugTimer(bool isDebug)
        {
            return isDebug ? new Stopwatch() : null;
        }

        private static void StartDebugTimer(bool isDebug, Stopwatch timer)
        {
            if (isDebug && timer != null)
            {
                timer.Start();
            }
        }

        private static void StopTimerDebugger(bool isDebug, Stopwatch timer)
        {
            if (isDebug)
            {
                // This needs timer to be non-null whenever isDebug is true, which DebugTimer
                // guarantees.
                DebugUtils.DebugLog(isDebug, "InternetUtils: CanConnectToUrlAsync => Timer Elapsed Time MS = {0}", timer.ElapsedMilliseconds);
            }

            if (timer != null)
            {
                timer.Stop();
            }
        }

        // Checks if any URL in the list works.
        public static IEnumerator CheckAllUrls(IReadOnlyList<string> urls, int timeoutThresholdMs, Action<bool> urlIsReachableCallback, bool isDebug = false)
        {
            // Stays false for a null or empty list, so the callback then reports offline.
            bool isOnline = false;
            // Check If URL List is Valid
            if(urls != null)
            {
                DebugUtils.DebugLog(isDebug, "CheckAllUrls Starting with urls = [{0}]; timeout = {1}", string.Join(", ", urls), timeoutThresholdMs);
                foreach(var url in urls)
                {
                    // Check if Current URL Works
                    var checkUrlTask = InternetUtils.CanConnectToUrlAsync(url, timeoutThresholdMs, isDebug);
                    // Yields one frame at a time until the check finishes, so the main thread
                    // never blocks on the network.
                    while (!checkUrlTask.IsCompleted)
                    {
                        yield return null;
                    }

                    // The task has already completed at this point, so Result returns without
                    // blocking.
                    isOnline = checkUrlTask.Result;
                        
                    if (isOnline)
                    {
                        DebugUtils.DebugLog(isDebug, "CheckAllUrls => CAN connect to URL {0}", url);
                        // Stops at the first reachable URL, and the later URLs are never tried.
                        break;
                    }
                    else
                    {
                        DebugUtils.DebugLog(isDebug, "CheckAllUrls => Failed connecting to URL {0}", url);
                    }
                }
            } 
            else 
            {
                DebugUtils.DebugLog(isDebug, "CheckAllUrls => URL list is null");
            }

            if(urlIsReachableCallback != null)
            {
                // Called exactly once, after the checks have finished, whatever the outcome.
                urlIsReachableCallback(isOnline);
            }
        }
    }
}
