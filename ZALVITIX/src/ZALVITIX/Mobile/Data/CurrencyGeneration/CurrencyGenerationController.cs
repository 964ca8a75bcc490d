/*
 * Runs timer-based currency generation. While the tracked amount is below the properties' soft
 * cap, it asks the start-time controller for the start time. It then pays out any whole intervals
 * already elapsed through CurrencyGenerationUtils, or otherwise starts the timer for what is left
 * of the current interval. When the timer completes, it hands a fixed amount to the
 * generated-currency callback and sets LocalTimeShouldReturnUtcNow so a later local lookup
 * restarts from now. Currency and property change events restart or stop the timer around the soft
 * cap.
 */
using System;
using UnityEngine;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
	public class CurrencyGenerationController : ICurrencyGenerationController
	{
		private readonly ICurrencyChangeNotifier _currencyChangeNotifier;
		private readonly ICurrencyGenerationTimer _timer;
		private readonly IStartTimeController _startTimeController;
		private readonly Action<uint> _generatedCurrencyHandler;
		private readonly Action<int> _startedGeneratingCurrencyWithSecondsRemainingHandler;
		/// <summary>
		/// Multiplier used for the timer-completion payout and for each whole interval counted
		/// offline; defaults to 1.
		/// </summary>
		private readonly uint _amountOfCurrencyToGenerateOnTimerComplete;
		private readonly bool _isDebug;

		/// <summary>
		/// Not readonly because OnPropertiesChanged swaps in the instance carried by the event.
		/// </summary>
		private ICurrencyGenerationProperties _properties;
		/// <summary>
		/// Last amount seen, compared against the soft cap to decide whether generation should run.
		/// </summary>
		private int _currentCurrencyAmount;

		public CurrencyGenerationController(
			int currencyAmount,
			ICurrencyGenerationTimer timer,
			ICurrencyChangeNotifier currencyChangeNotifier,
			IStartTimeController startTimeController,
			ICurrencyGenerationProperties properties,
			Action<uint> generatedCurrencyHandler,
			Action<int> startedGeneratingCurrencyWithSecondsRemainingHandler,
			bool isDebug = false,
			uint amountOfCurrencyToGenerateOnTimerComplete = 1)
		{
			_timer = timer;
			_currencyChangeNotifier = currencyChangeNotifier;
			_startTimeController = startTimeController;
			_properties = properties;
			_currentCurrencyAmount = currencyAmount;
			_generatedCurrencyHandler = generatedCurrencyHandler;
			_startedGeneratingCurrencyWithSecondsRemainingHandler = startedGeneratingCurrencyWithSecondsRemainingHandler;
			_isDebug = isDebug;
			_amountOfCurrencyToGenerateOnTimerComplete = amountOfCurrencyToGenerateOnTimerComplete;

			DebugLog("{0}: Initializing Generating Currency; currency = {1}, softCap = {2}, interval = {3}", GetType().Name, _currentCurrencyAmount, _properties.CurrencyGenerationSoftCap, _properties.LengthOfTimeInSecondsToGeneratedCurrency);

			_currencyChangeNotifier.CurrencyChangedToAmount += OnCurrencyAmountChanged;
			_properties.UpdatedProperties += OnPropertiesChanged;

			_timer.TimerCompletedGenerationOfCurrency += OnTimerCompleted;

			// With amount 3 and soft cap 5 generation starts at once; at 5 or above nothing runs
			// until an amount or property change.
			if (CurrencyUnderSoftCap)
			{
				DebugLog("{0}: Initializing Generating Currency", GetType().Name);

				StartGeneratingCurrency();
			}
		}

		private bool CurrencyUnderSoftCap { get { return _currentCurrencyAmount < _properties.CurrencyGenerationSoftCap; } }
		/// <summary>
		/// Returns -1 as a sentinel while the timer is idle; otherwise it recomputes from the
		/// current start time, so it can dip below zero near the end of an interval.
		/// </summary>
		public double SecondsRemainingUntilCurrencyIsGenerated
		{
			get
			{
				if (!IsGeneratingCurrency)
					return -1;
				return SecondsLeftUntilCurrencyGenerated(_startTimeController.CurrentStartTime.Value, _properties.LengthOfTimeInSecondsToGeneratedCurrency);
			}
		}
		public bool IsGeneratingCurrency { get { return _timer.IsActive; } }

		/// <summary>
		/// Clearing the flag first makes a failed server lookup keep the saved start time instead
		/// of stamping now, so the restarted timer resumes the same interval.
		/// </summary>
		public void RefreshTimer()
		{
			if (_timer.IsActive)
			{
				_startTimeController.LocalTimeShouldReturnUtcNow = false;
				StartGeneratingCurrency();
			}
		}

		private void OnCurrencyAmountChanged(int currentAmount)
		{
			DebugLog("{0}: Currency Change Triggered for current amount {1}, setting _current {2}", GetType().Name, currentAmount,_currentCurrencyAmount);
			_currentCurrencyAmount = currentAmount;

			// A running timer is left alone so an amount change below the cap does not reset the
			// interval.
			if (CurrencyUnderSoftCap && !_timer.IsActive)
			{
				DebugLog("{0}: CURRENCY CHANGE STARTING TIMER", GetType().Name);
				StartGeneratingCurrency();
			}
			// At or above the cap the countdown is dropped; the start-time controller also
			// receives this same event.
			if (!CurrencyUnderSoftCap)
			{
				DebugLog("{0}: CURRENCY CHANGE STOPPING TIMER", GetType().Name);
				_timer.StopTimer();
			}
		}
		private void OnPropertiesChanged(ICurrencyGenerationProperties properties)
		{
			// Unsubscribing from the old instance before subscribing to the new one keeps exactly
			// one handler attached, even when the event passes the same instance.
			_properties.UpdatedProperties -= OnPropertiesChanged;
			_properties = properties;
			_properties.UpdatedProperties += OnPropertiesChanged;

			if (CurrencyUnderSoftCap)
			{
				DebugLog("{0}: PROPERTIES CHANGE STARTING TIMER", GetType().Name);
				// While counting, the flag is cleared so the restart keeps the existing start time
				// and only the interval length changes; an idle timer leaves the flag as it is.
				if (_timer.IsActive)
				{
					_startTimeController.LocalTimeShouldReturnUtcNow = false;
				}

				StartGeneratingCurrency();
			}
			else
			{
				DebugLog("{0}: PROPERTIES CHANGE STOPPING TIMER", GetType().Name);
				_timer.StopTimer();
			}
		}

		private void OnTimerCompleted()
		{
			DebugLog("{0}: TIMER COMPLETE", GetType().Name);
			// Set before paying out so the next start-time lookup that falls back to local data
			// restarts the interval from now.
			_startTimeController.LocalTimeShouldReturnUtcNow = true;
			_timer.StopTimer();
			TriggerGeneratedCurrencyHandler(_amountOfCurrencyToGenerateOnTimerComplete);
		}
		private void TriggerGeneratedCurrencyHandler(uint amount)
		{
			if (_generatedCurrencyHandler != null)
			{
				DebugLog("{0}: GENERATED KEY WITH AMOUNT {1}", GetType().Name, amount);
				_generatedCurrencyHandler(amount);
			}
			else
			{
				Debug.LogWarningFormat("{0}: Could not trigger generated currency callback with amount {1} as callback is NULL", GetType().Name, amount);
			}
		}
		private void TriggerStartedGeneratingCurrencyHandler()
		{
			if (_startedGeneratingCurrencyWithSecondsRemainingHandler != null) 
			{
				// Convert.ToInt32 rounds to the nearest integer with ties to even, so 209.6
				// seconds is reported as 210.
				_startedGeneratingCurrencyWithSecondsRemainingHandler(Convert.ToInt32(SecondsRemainingUntilCurrencyIsGenerated));
			}
			else
			{
				Debug.LogWarningFormat("{0}: Could not trigger STARTEDGENERATINGKEYS with value {1} as callback is NULL", GetType().Name, SecondsRemainingUntilCurrencyIsGenerated);
			}
		}

		private void StartGeneratingCurrency()
		{
			DebugLog("{0}: {1}", GetType().Name, DebugUtils.MethodName);
			
			// The start time is read only after the promise settles, because the lookup may
			// replace or restamp that instance.
			_startTimeController.GetStartTimeAsync().Then(() => GenerateCurrencyFromTime(_startTimeController.CurrentStartTime));
		}

		private void GenerateCurrencyFromTime(StartTime startTime)
		{
			// GetCurrencyGeneratedOffline advances startTime.Value past the intervals it counts.
			// This is the same instance the start-time controller holds, and the advance is stored
			// by its next save. With 2 intervals elapsed and a multiplier of 3, 6 is paid out.
			var keysGenerated = CurrencyGenerationUtils.GetCurrencyGeneratedOffline(startTime, _properties) * _amountOfCurrencyToGenerateOnTimerComplete;
			DebugLog("{0}: {1}", GetType().Name, DebugUtils.MethodName);
			// When currency is paid out here, no timer is started in this call.
			if (keysGenerated > 0)
			{
				DebugLog("{0}: GENERATING OFFLINE CURRENCY AMOUNT {1}", GetType().Name, keysGenerated);

				TriggerGeneratedCurrencyHandler(keysGenerated);
			}
			else if (CurrencyUnderSoftCap)
			{
				DebugLog("{0}: STARTING TIMER with start time {1}", GetType().Name, startTime.Value);

				// Remaining seconds come from the possibly advanced start time; interval 300 with
				// 90,000 ms elapsed gives 210.
				_timer.StartTimer(SecondsLeftUntilCurrencyGenerated(startTime.Value, _properties.LengthOfTimeInSecondsToGeneratedCurrency));
				TriggerStartedGeneratingCurrencyHandler();
			}
		}

		private double SecondsLeftUntilCurrencyGenerated(long startTime, double lengthOfTimeInSecondsToGeneratedCurrency)
		{
			// Milliseconds are scaled to seconds; the result goes negative once the interval has
			// passed, which the timer raises to its 1-second minimum.
			var secondsElapsed = (UtcConvert.DateTimeToMilliseconds(DateTime.UtcNow) - startTime) * .001;
			return lengthOfTimeInSecondsToGeneratedCurrency - secondsElapsed;
		}

		private void DebugLog(string message, params object[] args)
		{
			DebugUtils.DebugLog(_isDebug, message, args);
		}


	}
}
