/*
 * Buys a premium option asynchronously, resolving with a purchase result, and looks up a premium
 * tier by ID.
 */
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using RSG;

namespace ZALVITIX.GraphicNovel.PELRIMEX
{
    public interface IPremiumOptionManager
    {
        IPromise<PremiumOptionPurchaseResult> PurchasePremiumOption( IOption option );
        PremiumTier GetPremiumTier( string id );
    }
}
