/*
 * Prices store actions against locally held store properties and applies them as mutations to a
 * given mutatable or to the local wallet. Chapter purchase, restart and the first-finish bonus use
 * the configured BookStoreMutations, premium choices use a premium tier's cost, and key generation
 * builds an increment clipped by the soft cap. The bool-returning methods report whether the
 * mutation took and hand it back through appliedMutation.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.GraphicNovel;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class LocalStoreEventController : IStoreEventController
    {
        private LocalStore _localStore;

        public LocalStoreEventController(LocalStore store)
        {
            _localStore = store;
        }

        public bool TrySelectChoiceOption(Chapter chapter, IOption option, IMutatable mutatable, out MutationObject appliedMutation)
        {
            // Non-premium options are free: nothing is applied and the choice succeeds with a null
            // mutation.
            if (!option.IsPremium)
            {
                appliedMutation = null;
                return true;
            }

            // The tier is looked up by the option's tier ID; GetPremiumTier gives null for an
            // empty or unknown ID.
            var tier = _localStore.Properties.GetPremiumTier(option.PremiumTier.ID);
            var picOptionMutation = new MutationObject()
            {
                EventDescriptor = "PickPremiumOption",
                Amount = tier.Cost,
                Currency = tier.Currency,
                Modifier = "decrement"
            };

            var success = mutatable.TryApplyMutation(picOptionMutation);

            if (success)
            {
                appliedMutation = picOptionMutation;
            }
            else
            {
                appliedMutation = picOptionMutation;
            }

            return success;
        }

        public bool TryPurchaseChapter(Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation)
        {
            var mutation = GetBookStoreMutations().StartChapterCost;
            var success = mutatable.TryApplyMutation(mutation);
            // Only a mutation that actually applied is handed back; on failure the caller gets
            // null.
            appliedMutation = success ? mutation : null;
            return success;
        }

        public bool TryRestartChapter(Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation)
        {
            var mutation = GetBookStoreMutations().RestartChapterCost;
            var success = mutatable.TryApplyMutation(mutation);
            appliedMutation = success ? mutation : null;
            return success;
        }

        public void ApplyFinishChapterFirstTimeBonus(Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation)
        {
            var mutation = GetBookStoreMutations().FinishChapterFirstTimeBonus;
            // Unlike the Try methods, the bonus is applied without a success check and is always
            // reported back.
            mutatable.ApplyMutation(mutation);
            appliedMutation = mutation;
        }

        public void ApplyPurchasedCurrencies(IEnumerable<MutationObject> mutations, IMutatable mutatable)
        {
            mutations.ForEach(mutatable.ApplyMutation);
        }

        private BookStoreMutations GetBookStoreMutations()
        {
            return _localStore.Properties.BookStoreMutations;
        }

        public void TryGenerateKeys(uint amount, bool isSoftCapped, out MutationObject appliedMutation)
        {
            var keyCount = (int)amount;
            if (isSoftCapped)
            {
                // Grants only up to the soft cap and nothing once at or above it: with cap 5, 3
                // keys held and amount 4, Math.Min(5 - 3, 4) gives 2; with 5 or more keys held it
                // gives 0.
                keyCount = _localStore.Wallet.Keys >= _localStore.Properties.CurrencyGenerationSoftCap ? 0 : Math.Min(_localStore.Properties.CurrencyGenerationSoftCap - _localStore.Wallet.Keys, (int)amount);
            }

            appliedMutation = new MutationObject
            {
                Amount = keyCount,
                Modifier = "increment",
                Currency = StoreKeys.Currencies.Keys,
                EventDescriptor = "keyGeneration",
            };

            // The mutation goes to the local wallet rather than a passed-in mutatable, and it is
            // applied even when the count is 0.
            _localStore.Wallet.ApplyMutation(appliedMutation);
        }
    }
}
