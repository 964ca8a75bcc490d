using System;
using UnityEngine;
using ZALVITIX.Core.Data;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.Mobile.AdminBackend;

namespace ZALVITIX.Mobile.Data.PersistRecords
{
    /// <summary>
    /// The player's keys and diamonds, kept in PlayerPrefs. A player with no saved balance starts
    /// with the signup amounts of the store properties.
    /// </summary>
    public class Wallet : IWallet, IMutatable
    {
        private const string _keysPlayerPrefsKey = "ZALVITIX.Mobile.Data.PersistRecords.Wallet.Keys";
        private const string _diamondsPlayerPrefsKey = "ZALVITIX.Mobile.Data.PersistRecords.Wallet.Diamonds";

        private int _keys;
        private int _diamonds;

        public event Action<int> KeysUpdated;
        public event Action<int> DiamondsUpdated;

        public Wallet(StoreProperties properties)
        {
            _keys = PlayerPrefs.HasKey(_keysPlayerPrefsKey) ? PlayerPrefs.GetInt(_keysPlayerPrefsKey) : properties.InitialKeys;
            _diamonds = PlayerPrefs.HasKey(_diamondsPlayerPrefsKey) ? PlayerPrefs.GetInt(_diamondsPlayerPrefsKey) : properties.InitialDiamonds;
        }

        public int Keys
        {
            get { return _keys; }
        }

        public int Diamonds
        {
            get { return _diamonds; }
        }

        /// <summary>
        /// True when the balance in the tier's currency covers its cost.
        /// </summary>
        public bool IsTierAvailable(PremiumTier tier)
        {
            return IsKnownCurrency(tier.Currency) && GetBalance(tier.Currency) >= tier.Cost;
        }

        /// <summary>
        /// A decrement must not take the balance below zero; mutations of other currencies or with
        /// unknown modifiers cannot be applied.
        /// </summary>
        public bool CanApplyMutation(MutationObject mutation)
        {
            if (mutation == null || !IsKnownCurrency(mutation.Currency))
            {
                return false;
            }

            switch (mutation.Modifier)
            {
                case MutationOperation.Decrement:
                    return GetBalance(mutation.Currency) >= mutation.Amount;
                case MutationOperation.Increment:
                case MutationOperation.Set:
                    return true;
                default:
                    return false;
            }
        }

        public bool TryApplyMutation(MutationObject mutation)
        {
            if (!CanApplyMutation(mutation))
            {
                return false;
            }

            ApplyMutation(mutation);
            return true;
        }

        /// <summary>
        /// Applies the mutation unchecked, saves the new balance and raises its event. Mutations of
        /// other currencies are ignored.
        /// </summary>
        public void ApplyMutation(MutationObject mutation)
        {
            if (mutation.Currency == StoreKeys.Currencies.Keys)
            {
                MutationUtils.PerformOperation(ref _keys, mutation.Modifier, mutation.Amount);
                PlayerPrefs.SetInt(_keysPlayerPrefsKey, _keys);
                PlayerPrefs.Save();
                KeysUpdated?.Invoke(_keys);
            }
            else if (mutation.Currency == StoreKeys.Currencies.Diamonds)
            {
                MutationUtils.PerformOperation(ref _diamonds, mutation.Modifier, mutation.Amount);
                PlayerPrefs.SetInt(_diamondsPlayerPrefsKey, _diamonds);
                PlayerPrefs.Save();
                DiamondsUpdated?.Invoke(_diamonds);
            }
        }

        private static bool IsKnownCurrency(string currency)
        {
            return currency == StoreKeys.Currencies.Keys || currency == StoreKeys.Currencies.Diamonds;
        }

        private int GetBalance(string currency)
        {
            return currency == StoreKeys.Currencies.Keys ? _keys : _diamonds;
        }
    }
}
