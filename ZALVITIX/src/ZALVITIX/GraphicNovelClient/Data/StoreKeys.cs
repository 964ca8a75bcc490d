/*
 * Shared string constants: currency codes matched against IngameCurrency.Code and offer type
 * strings matched against Offer.Type.
 */
namespace ZALVITIX.GraphicNovelClient.Data
{
    public class StoreKeys
    {
        public class Currencies
        {
            public const string Keys = "VCKEY";
            public const string Diamonds = "VCDIA";
        }

        public struct OfferType
        {
            public const string Key = "keys";
            public const string Diamond = "diamonds";
            public const string Promotion = "promotion";
        }
    }
}
