/*
 * Owns the persisted generation start time. It loads the value from PlayerPrefs on construction.
 * On each GetStartTimeAsync it sends the value to a remote connector, then either adopts the
 * server's start time or falls back to local data, saving the result as JSON under the configured
 * key. LocalTimeShouldReturnUtcNow decides whether that fallback keeps the saved value or restamps
 * it to now. This class only raises the flag when the amount reaches the soft cap;
 * CurrencyGenerationController sets and clears it around timer completion and restarts.
 */
using System;
using RSG;
using UnityEngine;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
    public class StartTimeController : IStartTimeController
    {
        private readonly IStartTimeRemoteServerConnector _remoteConnector;
        private readonly ICurrencyChangeNotifier _changeListener;
        private readonly string _playerPrefsKey;
        /// <summary>
        /// Null until a saved value is loaded or the first lookup completes.
        /// </summary>
        private StartTime _localStartTime;
        private ICurrencyGenerationProperties _properties;
        /// <summary>
        /// Starts at 0 and changes only on currency-change events, so IsOverSoftCap ignores the
        /// real balance until the first event.
        /// </summary>
        private int _currentAmount;
        private bool _shouldReturnNow;
        private bool _isDebug;

        public StartTimeController(IStartTimeRemoteServerConnector remoteServerConnector, ICurrencyChangeNotifier changeListener, ICurrencyGenerationProperties properties, string playerPrefsKey, bool isDebug = false)
        {
            _remoteConnector = remoteServerConnector;
            _playerPrefsKey = playerPrefsKey;
            _changeListener = changeListener;
            _properties = properties;
            _isDebug = isDebug;
            _properties.UpdatedProperties += OnChangedProperties;
            _changeListener.CurrencyChangedToAmount += OnCurrentAmountChanged;

            _localStartTime = GetSavedStartTime();
        }

        /// <summary>
        /// Uses &gt;=, the complement of the generation controller's below-cap test, so an amount
        /// equal to the cap counts as over.
        /// </summary>
        private bool IsOverSoftCap { get { return _currentAmount >= _properties.CurrencyGenerationSoftCap; } }
        public bool LocalTimeShouldReturnUtcNow
        {
            get
            {
                return _shouldReturnNow;
            }
            set
            {
                _shouldReturnNow = value;
                // Logs through Unity directly, so this message prints even when debug logging is
                // off.
                Debug.LogFormat("{0}: SETTING SHOULDRETURNNOW = {1}", GetType().Name, value);
            }
        }
        /// <summary>
        /// Returns the stored reference itself; changes made through it appear here and in the next
        /// save.
        /// </summary>
        public StartTime CurrentStartTime { get { return _localStartTime; } }

        public IPromise GetStartTimeAsync()
        {
            DebugLog("{0}: Trying to {1}", GetType().Name, DebugUtils.MethodName);
            // The second Then argument handles a rejected connector promise, and Catch handles
            // exceptions thrown while processing a resolved response; both end in the local
            // fallback.
            return _remoteConnector.SendRemoteServerStartTimeAsync(_localStartTime)
				.Then((StartTimeServerResponse response) =>  
                {
                    HandleResolvedPromise(response);
                },
                (Exception e) =>
                {
                    HandleRejectedPromise("SendRemoteServerStartTimeAsync Rejected", e);
                })
				.Catch((Exception exception) => 
                {
                    HandleRejectedPromise("HandleResolvedPromise Catch Error", exception);
                });
        }
        private void OnChangedProperties(ICurrencyGenerationProperties properties)
        {
            // Moves the subscription to the new properties instance so only one stays attached.
            _properties.UpdatedProperties -= OnChangedProperties;
            _properties = properties;
            _properties.UpdatedProperties += OnChangedProperties;
            DebugLog("{0}: OnChangedProperties: Currency Amount {1}, SoftCap {2}", GetType().Name, _currentAmount, _properties.CurrencyGenerationSoftCap);
            TrySetLocalTimeShouldReturnUtcNowToTrue();
        }

        private void OnCurrentAmountChanged(int amount)
        {
            _currentAmount = amount;
            DebugLog("{0}: OnCurrentAmountChanged: Currency Amount {1}, SoftCap {2}, and Changing LocalTimeShouldReturnNow to True", GetType().Name, _currentAmount, _properties.CurrencyGenerationSoftCap);
            TrySetLocalTimeShouldReturnUtcNowToTrue();
        }

        private void TrySetLocalTimeShouldReturnUtcNowToTrue()
        {
            // Only ever sets the flag to true, and only with a positive cap: with cap 5, amount 5
            // sets it, while with cap 0 nothing changes. Once set, the next local fallback
            // restarts the interval from now instead of counting time spent at the cap.
            if (IsOverSoftCap && _properties.CurrencyGenerationSoftCap > 0 )
            {
                LocalTimeShouldReturnUtcNow = true;
            }
        }

        private void HandleResolvedPromise(StartTimeServerResponse response)
        {
            DebugLog("{0}: {1}, response = {2}", GetType().Name, DebugUtils.MethodName, response);
            // A null response is treated like an unsuccessful one.
            if (response == null || !response.WasSuccessful) // if failed then take local option
            {
                DebugLog("{0}: Server response failed where response was null or false {1}", GetType().Name, response);
                HandleFailedStartTimeServerResponse();
            }
            else // was Successful
            {
                DebugLog("{0}: Server response was successful", GetType().Name);
                HandleSuccessfulStartTimeReceived(response);
            }
        }
        private void HandleRejectedPromise(string message, Exception exception)
        {
            Debug.LogWarningFormat("{0}: {1} => {2} due to {3}", GetType().Name, DebugUtils.MethodName, message, exception.ToString());

            HandleFailedStartTimeServerResponse();
        }

        private void HandleFailedStartTimeServerResponse()
        {
            // First run with nothing saved: stamp now; ServerTimestamp is set to 0 rather than the
            // -1 the parameterless constructor gives.
            if (_localStartTime == null)
            {
                _localStartTime = new StartTime();
                _localStartTime.Value = UtcConvert.DateTimeToMilliseconds(DateTime.UtcNow);
                _localStartTime.ServerTimestamp = 0;
                DebugLog("{0}: {1} => Start Time is NULL, getting UTCNow", GetType().Name, DebugUtils.MethodName);
            }
            else
            {
                // With the flag false the saved value is kept and only re-saved.
                _localStartTime.Value = LocalTimeShouldReturnUtcNow ? UtcConvert.DateTimeToMilliseconds(DateTime.UtcNow) : _localStartTime.Value;
                DebugLog("{0}: {1} => Getting local value = {2} and should return now = {3}", GetType().Name, DebugUtils.MethodName, _localStartTime.ToString(), LocalTimeShouldReturnUtcNow);
            }
            SaveTime();
        }

        private void HandleSuccessfulStartTimeReceived(StartTimeServerResponse response)
        {
            if( response.WasSuccessful) 
            {
                // Replaces the instance, so references taken from CurrentStartTime earlier no
                // longer follow it.
                _localStartTime = response.StartTime;
                DebugLog("{0}: Successfully got response with start time = {1}", GetType().Name, _localStartTime.ToString());
                SaveTime();
            }
        }

        private void SaveTime()
        {
            // JsonUtility writes the public fields Value and ServerTimestamp, and PlayerPrefs.Save
            // then flushes them to storage.
            var json = JsonUtility.ToJson (_localStartTime);
            PlayerPrefs.SetString (_playerPrefsKey, json);
            PlayerPrefs.Save ();
            DebugLog("{0}: Saving start time: {1}", GetType().Name, json);
        }
        private StartTime GetSavedStartTime()
        {
            if (PlayerPrefs.HasKey (_playerPrefsKey)) 
            {
                // The null returned below when the key is absent makes the first failed lookup
                // create a fresh start time.
                var currentStartTime = JsonUtility.FromJson<StartTime>(PlayerPrefs.GetString(_playerPrefsKey));
                DebugLog("{0}: Getting saved start time with value = {1}", GetType().Name, currentStartTime);
                return currentStartTime;
            }
            DebugLog("{0}: Returning null value from saved Start time", GetType().Name);
            return null;
        }
        private void DebugLog(string message, params object[] args)
        {
            DebugUtils.DebugLog(_isDebug, message, args);
        }
    }
}
