/*
 * Gives the shop screen one promoted offer, lists of diamond and key offers, a loading flag, and
 * the callback fired with whichever offer gets picked.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.Mobile;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ShopScreenProperties : IWindowProperties
    {
        public Offer PromotedOffer { get; set; }
        public IEnumerable<Offer> DiamondOffers { get; set; }
        public IEnumerable<Offer> KeyOffers { get; set; }
        public bool IsLoading { get; set; }
        public Action<Offer> OnShopOfferSelected { get; set; }
    }
}
