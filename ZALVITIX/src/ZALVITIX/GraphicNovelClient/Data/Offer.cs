/*
 * Serializable shop offer holding display, pricing and purchase-limit data, with derived values
 * for the currencies it grants and whether it can still be bought. CurrencyAmounts is recomputed
 * from Currencies on every read, while CanPurchase and PromoSortingValue derive from
 * QuantityCanPurchase and AmountPurchased.
 */
using ZALVITIX.GraphicNovel.BookStore;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Data
{
    [System.Serializable]
    public class Offer
    {
        public string ID;
        public string Name;
        public string Description;
        public string PriceLabel;
        public float Price;
        public string IsoCurrency;
        public IEnumerable<IngameCurrency> Currencies;
        public bool IsDefault;
        public string Type;
        public string ProductId;
        public IImageLoader IconImageLoader;
        public int? QuantityCanPurchase;
        public int AmountPurchased;
        public CurrencyQuantity CurrencyAmounts { get { return totalCurrencyAmounts(Currencies); } }
        /// <summary>
        /// A missing QuantityCanPurchase means unlimited; with a limit of 3 this is true after 1
        /// purchase and false after 3.
        /// </summary>
        public bool CanPurchase => !QuantityCanPurchase.HasValue || QuantityCanPurchase.Value > AmountPurchased;
        /// <summary>
        /// Remaining purchases for limited offers, e.g. 3 - 1 = 2; unlimited offers get -1, which
        /// puts them first in an ascending sort.
        /// </summary>
        public int PromoSortingValue => QuantityCanPurchase.HasValue ? QuantityCanPurchase.Value - AmountPurchased : -1;

        private CurrencyQuantity totalCurrencyAmounts(IEnumerable<IngameCurrency> currencies)
        {
            var totalCurrency = new CurrencyQuantity(0,0);
            // Only key and diamond codes are summed; any other currency code is skipped.
            foreach (var currency in currencies)
            {
                switch (currency.Code)
                {
                    case StoreKeys.Currencies.Diamonds:
                        totalCurrency.Diamonds += currency.Amount;
                        break;
                    case StoreKeys.Currencies.Keys:
                        totalCurrency.Keys += currency.Amount;
                        break;
                }
            }

            return totalCurrency;
        }

        public struct CurrencyQuantity
        {
            public int Keys;
            public int Diamonds;

            public CurrencyQuantity(int keys, int diamonds)
            {
                Keys = keys;
                Diamonds = diamonds;
            }

            /// <summary>
            /// Adds keys and diamonds as plain counts, whatever type the offer has.
            /// </summary>
            public int Total => Keys + Diamonds;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Offer))
                return false;
            else
                return (this == (Offer)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
