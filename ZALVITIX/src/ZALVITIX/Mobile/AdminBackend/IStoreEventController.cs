/*
 * Declares the store rules for chapter events. The Try methods return whether a choice, purchase
 * or restart went through, and they give back the applied MutationObject through an out parameter.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.BookStore;
using RSG;
namespace ZALVITIX.Mobile.AdminBackend
{
    public interface IStoreEventController
    {
        bool TrySelectChoiceOption( Chapter chapter, IOption option, IMutatable mutatable, out MutationObject appliedMutation );
        bool TryPurchaseChapter( Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation );
        bool TryRestartChapter( Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation );

        void ApplyFinishChapterFirstTimeBonus( Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation );

        void ApplyPurchasedCurrencies( IEnumerable<MutationObject> mutations, IMutatable mutatable );

        /// <summary>
        /// Takes an unsigned amount and a soft-cap flag, and unlike the other Try methods it
        /// returns no bool.
        /// </summary>
        void TryGenerateKeys( uint amount, bool isSoftCapped, out MutationObject appliedMutation );
    }
}
