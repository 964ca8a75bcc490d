using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using RSG;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.Utils;

namespace ZALVITIX.Mobile.Networking
{
	/// <summary>
	/// Global Internet status for the game, as well as forewarning, if needed, to the user.
	/// </summary>
	public static class InternetStatus
	{
		/// <summary>
		/// Kept so that later lazy poller creation and the static checks log with the same debug
		/// flag the last Initialize call used.
		/// </summary>
		private static bool _isDebug = false;
		private static UrlPoller _urlPoller = null;

		/// <summary>
		/// Triggered when the internet status changes during polling.
		/// </summary>
		public static event Action<bool> StatusChanged
		{
			// Subscribers added before a poller exists are dropped with only a warning, so call
			// InitializePolling first.
			add
			{
				if (_urlPoller != null)
				{
					_urlPoller.StatusChanged += value;
				}
				else
				{
					Debug.LogWarning("InternetStatus: Tried to add to null poller; initialize first");
				}
			}

			remove
			{
				if (_urlPoller != null)
				{
					_urlPoller.StatusChanged -= value;
				}
				else
				{
					Debug.LogWarning("InternetStatus: Tried to remove from null poller; initialize first");
				}
			}
		}

		/// <summary>
		/// Get internet connectivity; currently always reports it as available.
		/// </summary>
		public static bool IsAvailable
		{
			get
			{
				return GetInternetStatus();
			}
		}

		/// <summary>
		/// Async method to verify internet connectivity
		/// </summary>
		/// <returns></returns>
		public static IPromise<bool> IsAvailableAsync()
		{
			DebugLog("InternetStatus: {0}", DebugUtils.MethodName);
			// Creates and starts a poller only if none exists; a running poller is left as is,
			// since StartPolling does nothing while already polling.
			InitializePolling(_isDebug); // in case it hasn't been polling
			Promise<bool> statusPromise = new Promise<bool>();

			// Runs a one-off check against the poller's current URLs and timeout; it does not wait
			// for or change the polling loop.
			UnityRuntime.StartCoroutine(SetPromise(_urlPoller.Urls, _urlPoller.TimeoutThresholdMs, statusPromise));
			return statusPromise;
		}

		/// <summary>
		/// Initialize InternetStatus polling with default settings
		/// </summary>
		public static void InitializePolling(bool isDebug = false)
		{
			DebugLog("InternetStatus: {0}", DebugUtils.MethodName);
			CreatePoller(isDebug);
			// The flag is stored after CreatePoller, so that call still logs with the previous
			// flag.
			_isDebug = isDebug;
			_urlPoller.StartPolling();
		}

		/// <summary>
		/// Initialize InternetStatus polling with values specific to your game
		/// </summary>
		/// <param name="urls"></param>
		/// <param name="timeoutThreshold"></param>
		/// <param name="pollingInterval"></param>
		public static void InitializePolling(IReadOnlyList<string> urls, int timeoutThreshold, float pollingInterval, bool isDebug = false)
		{
			DebugLog("InternetStatus: {0}", DebugUtils.MethodName);
			// If a poller already exists, these arguments are ignored and the existing settings
			// stay in effect.
			CreatePoller(urls, timeoutThreshold, pollingInterval, isDebug);
			_isDebug = isDebug;
			_urlPoller.StartPolling();
		}

		/// <summary>
		/// Update Properties of the poller on the fly
		/// </summary>
		/// <param name="urls"></param>
		/// <param name="timeoutThreshold"></param>
		/// <param name="pollingInterval"></param>
		public static void UpdateProperties(IReadOnlyList<string> urls, int timeoutThreshold, float pollingInterval)
		{
			DebugLog("InternetStatus: {0}", DebugUtils.MethodName);
			// Makes sure a poller exists; UpdateSettings then restarts it only if it was already
			// polling.
			CreatePoller(_isDebug);
			_urlPoller.UpdateSettings(urls, timeoutThreshold, pollingInterval);
		}

		/// <summary>
		/// Force request to poll internet connection. Useful for debugging
		/// </summary>
		public static void Refresh()
		{
			if (_urlPoller == null)
				CreatePoller(_isDebug);

			// Stopping first is required because StartPolling does nothing while a coroutine is
			// running. This also clears HasPolled.
			_urlPoller.StopPolling();
			_urlPoller.StartPolling();
		}

		/// <summary>
		/// Create a poller if prerequisite values are missing or incorrect
		/// </summary>
		private static void CreatePoller(bool isDebug)
		{
			DebugLog("InternetStatus: {0}", DebugUtils.MethodName);
			if (_urlPoller == null)
			{
				DebugLog("InternetStatus: {0} => Creating new poller", DebugUtils.MethodName);
				_urlPoller = new UrlPoller(isDebug);
			}
		}

		/// <summary>
		/// Create a poller if prerequisite values are missing or incorrect
		/// </summary>
		private static void CreatePoller(IReadOnlyList<string> urls, int timeoutThreshold, float pollingInterval, bool isDebug)
		{
			DebugLog("InternetStatus: {0}", DebugUtils.MethodName);
			if (_urlPoller == null)
			{
				DebugLog("InternetStatus: {0} => Creating new poller", DebugUtils.MethodName);
				_urlPoller = new UrlPoller(timeoutThreshold, pollingInterval, urls, isDebug);
			}
		}

		/// <summary>
		/// Currently always reports internet as available
		/// </summary>
		private static bool GetInternetStatus()
		{
			// Always true, regardless of polling results or device reachability.
			return true;
		}

		/// <summary>
		/// Check if internet is reachable within a set timeout
		/// </summary>
		/// <returns>true if reachable else false</returns>
		private static bool GetInternetStatusSync()
		{
			DebugLog("InternetStatus: {0}", DebugUtils.MethodName);

			foreach (string url in _urlPoller.Urls)
			{
				// Blocks the calling thread on each URL in turn, so the worst case is the URL
				// count times the timeout. For example, 3 URLs at 1500 ms each can take 4.5 s.
				Task<bool> task = Task.Run(async () => await InternetUtils.CanConnectToUrlAsync(url, _urlPoller.TimeoutThresholdMs, _isDebug));
				bool isAvailable = task.Result;

				if (isAvailable)
				{
					DebugLog("InternetStatus: {0} => Returning true for url {1}", DebugUtils.MethodName, url);
					return isAvailable;
				}
			}

			DebugLog("InternetStatus: {0} => Returning false", DebugUtils.MethodName);
			return false;
		}

		/// <summary>
		/// Utility to set the Promise in IsAvailableAsync().
		/// </summary>
		/// <param name="urls">List of all URLs to check for internet connectivity</param>
		/// <param name="timeoutThreshold">How long to wait in ms for a response from point of request </param>
		/// <param name="promise">Promise to resolve</param>
		private static IEnumerator SetPromise(IReadOnlyList<string> urls, int timeoutThreshold, Promise<bool> promise)
		{
			// Check if device is connected to internet
			if (Application.internetReachability == NetworkReachability.NotReachable || urls == null)
			{
				DebugLog("InternetStatus: SetPromise => Returning false as urls is null or no internet");
				promise.Resolve(false);
			}
			else
			{
				// The promise is resolved from the callback passed to CheckAllUrls, so it settles
				// only when that callback runs.
				yield return InternetUtils.CheckAllUrls(urls, timeoutThreshold, value => ResolvePromiseWithValue(ref promise, value), _isDebug);
			}

			yield return null;
		}

		private static void ResolvePromiseWithValue(ref Promise<bool> promise, bool isOnline)
		{
			DebugLog("InternetStatus: {0} => Setting promise to {1}", DebugUtils.MethodName, isOnline);
			promise.Resolve(isOnline);
		}

		private static void DebugLog(string message, params object[] args)
		{
			DebugUtils.DebugLog(_isDebug, message, args);
		}
	}
}
