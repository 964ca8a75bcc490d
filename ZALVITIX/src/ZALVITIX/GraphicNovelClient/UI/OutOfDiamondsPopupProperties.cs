/*
 * Fills a popup about missing diamonds with descriptive text, how many diamonds are missing, a
 * loading flag, a premium option UI, the offer to show and the callback that receives that offer
 * when bought.
 */
using System;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.Mobile;
namespace ZALVITIX.GraphicNovelClient.UI
{
    public class OutOfDiamondsPopupProperties : IWindowProperties
    {
        public string Description { get; set; }
        public int MissingDiamondAmount { get; set; }
        public bool IsLoading { get; set; }
        public IPremiumOptionUI PremiumOptionUI { get; set; }
        public Offer DiamondsOffer { get; set; }
        public Action<Offer> OnClickBuyOfferButton { get; set; }
    }
}
