/*
 * Groups shop offers into key, diamond and promotion lists and keeps a default offer for keys and
 * one for diamonds. Until ParseRefreshShopResponse runs, the lists hold zero-amount seed offers
 * built by CreateDefaultOffer. A refresh clears all four lists and refills them from the given
 * offers by Type. It then sorts key and diamond offers by total currency and promotions by
 * PromoSortingValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZALVITIX.Core;

namespace ZALVITIX.GraphicNovelClient.Data
{

    public class ShopProperties
    {
        public List<Offer> Offers { get; private set; }
        public List<Offer> PromotedOffers { get; private set; }

        public List<Offer> DiamondOffers { get; private set; }

        public List<Offer> KeyOffers { get; private set; }

        public Offer DefaultDiamondOffer { get; private set; }

        public Offer DefaultKeyOffer { get; private set; }

        /// <summary>
        /// Internal selector for CreateDefaultOffer; its values are not the Type strings offers
        /// carry.
        /// </summary>
        enum OfferTypeIs
        {
            Key = 0,
            Diamond = 1,
            Promotion = 2
        }
        public ShopProperties()
        {
            Offers = new List<Offer>();
            PromotedOffers = new List<Offer>();
            DiamondOffers = new List<Offer>();
            KeyOffers = new List<Offer>();

            // Seeds one promotion offer plus three key and three diamond offers, each marked
            // default and granting zero currency.
            PromotedOffers.Add(CreateDefaultOffer("defaultPromo", OfferTypeIs.Promotion));

            for (int i = 0; i < 3; i++)
            {
                KeyOffers.Add(CreateDefaultOffer("defaultKey" + i, OfferTypeIs.Key));
                DiamondOffers.Add(CreateDefaultOffer("defaultDiamond" + i, OfferTypeIs.Diamond));
            }

            // Separate loading offers fill the default slots so they hold an offer before any
            // refresh.
            DefaultDiamondOffer = CreateDefaultOffer("loadingDefaultDiamond", OfferTypeIs.Diamond);
            DefaultKeyOffer = CreateDefaultOffer("loadingDefaultKey", OfferTypeIs.Key);
        }

        public void ParseRefreshShopResponse(IEnumerable<Offer> offers)
        {
            // The default offers are not reset here, so if the new offers have no default of a
            // type, the previous one, seed or older offer, stays in place.
            Offers.Clear();
            PromotedOffers.Clear();
            DiamondOffers.Clear();
            KeyOffers.Clear();

            SetProperties(offers);
        }

        void SetProperties(IEnumerable<Offer> offers)
        {
            // offers is enumerated twice, once here and once in the loop, so it must yield the
            // same items each time.
            Offers.AddRange(offers);

            foreach (var offer in offers)
            {
                switch (offer.Type)
                {
                    case StoreKeys.OfferType.Diamond:
                        DiamondOffers.Add(offer);
                        // When several offers of one type are marked default, the last one in
                        // input order wins.
                        if (offer.IsDefault)
                        {
                            DefaultDiamondOffer = offer;
                        }
                        break;
                    case StoreKeys.OfferType.Key:
                        KeyOffers.Add(offer);
                        if (offer.IsDefault)
                        {
                            DefaultKeyOffer = offer;
                        }
                        break;
                    case StoreKeys.OfferType.Promotion:
                        PromotedOffers.Add(offer);
                        break;
                    default:
                        // An unknown Type throws, leaving Offers fully filled and the typed lists
                        // holding only the offers seen so far.
                        throw new ArgumentException("Invalide currency code: " + offer.Currencies.First().Code);
                }
            }
            // Ascending by total currency: totals 100, 20 and 50 end up ordered 20, 50, 100.
            DiamondOffers.Sort((a, b) => a.CurrencyAmounts.Total.CompareTo(b.CurrencyAmounts.Total));
            KeyOffers.Sort((a, b) => a.CurrencyAmounts.Total.CompareTo(b.CurrencyAmounts.Total));
            // Ascending PromoSortingValue puts unlimited promotions (-1) first, then those with
            // the fewest purchases left.
            PromotedOffers.Sort((a, b) => a.PromoSortingValue.CompareTo(b.PromoSortingValue));

            if (PromotedOffers.Count < 1)
                Debug.LogError("Promoted Offers is null. Need to add promotions.");
        }        

        Offer CreateDefaultOffer(string id, OfferTypeIs type)
        {
            var defaultOffer = new Offer();
            defaultOffer.ID = id;
            defaultOffer.IsDefault = true;
            List<IngameCurrency> currencies = new List<IngameCurrency>();
            IngameCurrency currency = new IngameCurrency();
            switch (type)
            {
                case OfferTypeIs.Diamond:
                    currency.Code = StoreKeys.Currencies.Diamonds;
                    defaultOffer.Type = StoreKeys.OfferType.Diamond;
                    break;
                case OfferTypeIs.Key:
                    currency.Code = StoreKeys.Currencies.Keys;
                    defaultOffer.Type = StoreKeys.OfferType.Key;
                    break;
                // Promotion seed offers carry the key currency code.
                case OfferTypeIs.Promotion:
                    currency.Code = StoreKeys.Currencies.Keys;
                    defaultOffer.Type = StoreKeys.OfferType.Promotion;
                    break;
                default:
                    currency.Code = StoreKeys.Currencies.Keys;
                    defaultOffer.Type = StoreKeys.OfferType.Diamond;
                    break;
            }
            currency.Amount = 0;
            currencies.Add(currency);
            defaultOffer.Currencies = new List<IngameCurrency>(currencies);
            return defaultOffer;
        }

        public override string ToString()
        {
            return this.PrintClass(true);
        }
    }
}
