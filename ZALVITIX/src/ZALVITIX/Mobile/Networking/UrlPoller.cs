using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZALVITIX.Mobile.Utils;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Networking
{
	/// <summary>
	/// This system is intended to check whether device has internet connection by polling all url provided <br />
	/// Refactored from: https://forum.unity.com/threads/detecting-internet-connection.836069/
	/// </summary>
	public class UrlPoller
	{
		private readonly bool _isDebug;

		/// <summary>
		/// Lower bounds applied to caller settings so a zero or negative interval cannot make the
		/// loop poll every frame.
		/// </summary>
		private const float _minimumPollingInterval = 0.1f;
		private const int _minimumTimeoutThreshold = 1;

		private Coroutine _pollingCoroutine = null;
		private bool _isConnectedToInternet = false;
		private bool _hasPolled = false;

		/// <param name="timeoutThreshold">How long to wait in ms for a response from point of request</param>
		/// <param name="urls">List of All urls for verifying internet connection</param>
		/// <param name="pollingInterval">How often to ping in seconds</param>
		public UrlPoller(int timeoutThreshold, float pollingInterval, IReadOnlyList<string> urls, bool isDebug = false)
		{
			_isDebug = isDebug;
			// Values are clamped, for example an interval of 0 becomes 0.1 s and a timeout of -5
			// becomes 1 ms.
			PollingInterval = Math.Max(_minimumPollingInterval, pollingInterval);
			TimeoutThresholdMs = Math.Max(_minimumTimeoutThreshold, timeoutThreshold);
			Urls = urls;
		}

		/// <summary>
		/// Defaults: a 1500 ms timeout, polling every 10 s, and the default URL set.
		/// </summary>
		public UrlPoller(bool isDebug = false) : this(1500, 10f, InternetUtils.DefaultUrls, isDebug) {}

		/// <summary>
		/// How long to wait in ms for a response from point of request
		/// </summary>
		public int TimeoutThresholdMs {get; private set;}

		/// <summary>
		/// time in seconds
		/// </summary>
		public float PollingInterval {get; private set;}

		/// <summary>
		/// Urls to check when polling
		/// </summary>
		public IReadOnlyList<string> Urls {get; private set;}

		/// <summary>
		/// have we polled yet
		/// </summary>
		public bool HasPolled
		{
			get{return _hasPolled;}
		}

		/// <summary>
		/// are we polling now
		/// </summary>
		/// <value></value>
		public bool IsPolling
		{
			get{return _pollingCoroutine != null;}
		}

		/// <summary>
		/// if we can connect to the internet, polling or failed on startup
		/// </summary>
		public bool IsConnectedToUrl
		{
			// Reports false once polling stops, even if the last check succeeded.
			get{return _isConnectedToInternet && IsPolling;}
		}

		/// <summary>
		/// Triggered when the internet status changes
		/// </summary>
		public event Action<bool> StatusChanged;

		/// <summary>
		/// Update settings on the run-time
		/// </summary>
		public void UpdateSettings(IReadOnlyList<string> urls, int timeoutThresholdMs, float pollingInterval)
		{
			DebugLog("{0}: {4}: timeoutThreshold = {1}, pollingInterval = {2}, urls = {3}", GetType().Name, timeoutThresholdMs, pollingInterval, urls, DebugUtils.MethodName);
			// The old state is captured before StopPolling clears the coroutine. Polling is
			// resumed only if it was running.
			bool restartPolling = IsPolling; // don't trigger a event on updating the poller manually
			StopPolling();
			Urls = urls;
			PollingInterval = Math.Max(_minimumPollingInterval, pollingInterval);
			TimeoutThresholdMs = Math.Max(_minimumTimeoutThreshold, timeoutThresholdMs);
		
			if (restartPolling)
			{
				StartPolling();
			}
		}

		/// <summary>
		/// Will start polling of network
		/// </summary>
		public void StartPolling()
		{
			DebugLog("{0}: {1}", GetType().Name, DebugUtils.MethodName);
			if (!IsPolling)
			{
				_pollingCoroutine = UnityRuntime.StartCoroutine(PollUrlsForInternetStatus());
			}
		}

		/// <summary>
		/// Will stop polling of network
		/// </summary>
		public void StopPolling()
		{
			DebugLog("{0}: {1}", GetType().Name, DebugUtils.MethodName);
			if (_pollingCoroutine != null)
			{
				DebugLog("{0}: setting coroutine to null", GetType().Name);
				UnityRuntime.StopCoroutine(_pollingCoroutine);
				_pollingCoroutine = null;
			}

			// Reset even when nothing was running, so HasPolled means a completed check since the
			// last start.
			_hasPolled = false;
		}

		/// <summary>
		/// connection Ping check with setInternet method call back
		/// </summary>
		/// <returns></returns>
		private IEnumerator PollUrlsForInternetStatus()
		{
			while (true)
			{
				DebugLog("{0}: PollUrlsForInternetStatus => Polling Urls", GetType().Name);
				// Check if device is connected to internet
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					DebugLog("{0}: No Internet wifi connection", GetType().Name);
					if (_isConnectedToInternet)
					{
						_isConnectedToInternet = false;
						TriggerInternetStatusChangedToValue(_isConnectedToInternet);
					}
				}
				else
				{
					yield return InternetUtils.CheckAllUrls(Urls, TimeoutThresholdMs, SetAndTriggerIsConnectedToInternet, _isDebug);
				}

				// Set after the check finishes, so HasPolled is never true before the first result
				// is known.
				_hasPolled = true;

				// Real-time wait, so the polling interval is not affected by Time.timeScale.
				yield return new WaitForSecondsRealtime(PollingInterval);
			}
		}

		private void SetAndTriggerIsConnectedToInternet(bool value)
		{
			if (_isConnectedToInternet != value)
			{
				// The event is raised before the field is updated. Handlers that read
				// IsConnectedToUrl still see the old value.
				TriggerInternetStatusChangedToValue(value);
			}

			_isConnectedToInternet = value;
		}

		private void TriggerInternetStatusChangedToValue(bool value)
		{
			DebugLog("{0}: TriggerInternetStatusChangedToValue {1}", GetType().Name, value);
			if (StatusChanged != null)
			{
				StatusChanged(value);
			}
		}

		private void DebugLog(string message, params object[] args)
		{
			DebugUtils.DebugLog(_isDebug, message, args);
		}
	}
}
