/*
 * Tests that CurrencyGenerationController first pays for the intervals missed while the app was
 * closed, then pays one unit per interval, and stops at the soft cap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.Data.CurrencyGeneration;
using ZALVITIX.Mobile.Data.CurrencyGeneration.Test;

namespace Tests.Mobile
{
    public class CurrencyGenerationTests : EngineTest
    {
        [Fact]
        public void Controller_PaysMissedIntervals_ThenOnePerInterval_UpToTheSoftCap()
        {
            // Soft cap 5 and a 60-second interval.
            var properties = new TestCurrencyGenProperties(5, 60);
            var wallet = new TestCurrencyChangeListener(0);
            var key = Constants.StartTimeContollerPlayerPrefsKey;
            // Two and a half intervals ago, while the app was closed.
            var startedMs = UtcConvert.DateTimeToMilliseconds(DateTime.UtcNow) - 150000;
            PlayerPrefs.SetString(key, JsonUtility.ToJson(new StartTime(startedMs, 0)));
            var generated = new List<uint>();

            var controller = new CurrencyGenerationController(0, new CurrencyGenerationTimer(),
                wallet, new StartTimeController(new LocalOnlyRemoteServerConnector(), wallet, properties, key),
                properties, amount => { generated.Add(amount); wallet.Amount += (int)amount; }, null);

            // Constructing the controller pays the 2 missed units at once.
            Assert.Equal(new uint[] { 2 }, generated);
            // The half interval already waited counts toward the next unit.
            Assert.InRange(controller.SecondsRemainingUntilCurrencyIsGenerated, 25, 30);
            Engine.RunFor(31);
            // 31 seconds later the third interval is complete, so the wallet holds 3.
            Assert.Equal(3, wallet.Amount);
            Engine.RunFor(2 * 60 + 1);
            Assert.Equal(5, wallet.Amount);
            Assert.False(controller.IsGeneratingCurrency);
            Engine.RunFor(3 * 60);
            // After 121 more seconds two more units bring the wallet to the cap of 5. The 180
            // seconds after that pay nothing.
            Assert.Equal(new uint[] { 2, 1, 1, 1 }, generated);
        }
    }
}
