/*
 * Runs one one-shot countdown as a Unity coroutine and raises TimerCompletedGenerationOfCurrency
 * when it ends. The stored coroutine handle doubles as the active flag, and starting always stops
 * any earlier countdown first.
 */
using System;
using System.Collections;
using UnityEngine;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
	public class CurrencyGenerationTimer : ICurrencyGenerationTimer
	{
		private Coroutine _timerCoroutine;
		private bool _isDebug;

		public CurrencyGenerationTimer(bool isDebug = false)
		{
			_isDebug = isDebug;
		}

		public bool IsActive { get { return _timerCoroutine != null; } }

		public event Action TimerCompletedGenerationOfCurrency;

		public void StartTimer(double lengthOfTimeRemainingToGenerateCurrencyInSeconds)
		{
			// Stopping first keeps at most one countdown running.
			StopTimer();
			_timerCoroutine = UnityRuntime.StartCoroutine(GenerationTimer(lengthOfTimeRemainingToGenerateCurrencyInSeconds));
		}
		public  void StopTimer()
		{
			if (_timerCoroutine != null)
			{
				DebugLog("{0}: STOPPING TIMER", GetType().Name);
				UnityRuntime.StopCoroutine(_timerCoroutine);
				_timerCoroutine = null;
			}
		}

		private IEnumerator GenerationTimer(double seconds)
		{
			// Waits at least one second, so a zero or negative remainder such as -20 still fires
			// after 1 s.
			double waitTime = Math.Max(seconds,1);
			DebugLog("{0}: Starting Timer with waitTime = {1}", GetType().Name, waitTime);
			yield return new WaitForSeconds((float)waitTime);
			TriggerCompletedTimeGenerationOfCurrency();
		}

		private void TriggerCompletedTimeGenerationOfCurrency()
		{
			if (TimerCompletedGenerationOfCurrency != null)
			{
				DebugLog("{0}: Triggering Start Time", GetType().Name);
				// Clearing the handle before invoking listeners lets a listener start a new timer
				// without that new handle being wiped afterwards.
				StopTimer();
				TimerCompletedGenerationOfCurrency();
			}
			else
			{
				Debug.LogWarningFormat("{0}: CompletedTimeGeneration NULL!!!!", GetType().Name);
				StopTimer();
			}
		}


		private void DebugLog(string message, params object[] args)
		{
			DebugUtils.DebugLog(_isDebug, message, args);
		}
	}
}
