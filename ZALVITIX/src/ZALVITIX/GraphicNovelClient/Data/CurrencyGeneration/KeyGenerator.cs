/*
 * Builds a timed key generator from a key-change notifier, a timer and a start-time controller. It
 * hands these, with the wallet's current key count, to a CurrencyGenerationController, which does
 * the timing work, and its public members only forward to that controller. Generated keys go to
 * the store event controller as a soft-capped grant, so the soft cap decides how many actually
 * land in the wallet.
 */
using System;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Data.CurrencyGeneration;

namespace ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration
{
    public class KeyGenerator : ICurrencyGenerationController
    {
        private readonly CurrencyGenerationController _controller;

        public KeyGenerator(IWallet wallet, ICurrencyGenerationProperties properties, IStartTimeRemoteServerConnector remoteServerConnector, IStoreEventController storeEventController, Action<int> startedGeneratingKeysWithSecondsRemainingHandler, string playerPrefsKey = "ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration.KeyGenerationConstants.LivePlayerPrefsKeys.KeyGenerationStartTime", bool isDebug = false)
        {
            var currencyNotifier = new KeyCurrencyNotifier(wallet);
            var timer = new CurrencyGenerationTimer(isDebug);
            // The same notifier instance goes to both the start-time controller and the generation
            // controller, so both react to the same key updates.
            var startTimeController = new StartTimeController(remoteServerConnector, currencyNotifier, properties, playerPrefsKey, isDebug);

            Action<uint> onKeysGenerated = amount => OnKeysGenerated(amount, storeEventController);
            _controller = new CurrencyGenerationController(wallet.Keys, timer, currencyNotifier, startTimeController, properties, onKeysGenerated, startedGeneratingKeysWithSecondsRemainingHandler, isDebug, 1u);
        }

        public double SecondsRemainingUntilCurrencyIsGenerated => _controller.SecondsRemainingUntilCurrencyIsGenerated;
        public bool IsGeneratingCurrency => _controller.IsGeneratingCurrency;
        public void RefreshTimer() => _controller.RefreshTimer();

        private void OnKeysGenerated(uint amount, IStoreEventController storeController)
        {
            storeController.TryGenerateKeys(amount, isSoftCapped: true, out var appliedMutation);
        }
    }
}
