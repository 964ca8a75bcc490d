/*
 * Relays key-balance changes from a wallet to subscribers of CurrencyChangedToAmount, passing the
 * new amount through unchanged. With a null wallet it logs an error and never raises the event.
 */
using System;
using UnityEngine;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Data.CurrencyGeneration;

namespace ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration
{
    public class KeyCurrencyNotifier : ICurrencyChangeNotifier
    {
        private readonly IWallet _wallet;
        public event Action<int> CurrencyChangedToAmount;

        public KeyCurrencyNotifier(IWallet wallet)
        {
            _wallet = wallet;
            if (_wallet != null)
                wallet.KeysUpdated += OnKeysUpdated;
            else
                Debug.LogErrorFormat("{0}: On Intialize, Wallet is Null", GetType().Name);
        }

        private void OnKeysUpdated(int amount)
        {
            // Checking for null first keeps an update with no subscribers from throwing.
            if (CurrencyChangedToAmount != null)
                CurrencyChangedToAmount.Invoke(amount);
        }
    }
}
