/*
 * Same shape as the diamond popup's properties, but for keys and without a premium option:
 * description, missing amount, loading flag, the key offer and its buy callback.
 */
using System;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.Mobile;
namespace ZALVITIX.GraphicNovelClient.UI
{
    public class OutOfKeysPopupProperties : IWindowProperties
    {
        public string Description { get; set; }
        public int MissingKeyAmount { get; set; }
        public bool IsLoading { get; set; }
        public Offer KeyOffer { get; set; }
        public Action<Offer> OnClickBuyOfferButton { get; set; }
    }
}
