/*
 * Shows a popup for missing diamonds with one shop offer card, and moves a premium option onto the
 * core UI canvas while the popup is open. Choosing the card or the premium option both end in
 * OnClickOfferSelected with the diamonds offer, which calls the buy callback from the properties
 * and then raises OfferSelected. Hiding the popup returns the premium option to its own canvas.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using ZALVITIX.GraphicNovelClient.Data;
using System;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class OutOfDiamondsPopupUI : ZALVITIX.Mobile.OverlayWindowBase<OutOfDiamondsPopupProperties>
    {
        public event Action<ZALVITIX.GraphicNovelClient.Data.Offer> OfferSelected;

        [SerializeField] 
        private TMP_Text _descriptionLabel;
        [SerializeField]
        private ShopOfferUI _prefabShopOfferUi;
        [SerializeField]
        private RectTransform _container;
        [SerializeField]
        private GrayOverlayUI _grayOverlay;

        private ShopOfferUI _shopOfferUI;

        public override string WindowID { get { return "Popups.OutOfDiamonds"; } }
        public override bool CanUserDismiss { get { return true; } }

        /// <summary>
        /// Shows or hides the child gray overlay, whose spinner turns only while it is active; with
        /// no overlay assigned this does nothing.
        /// </summary>
        public override void SetGrayOverlayActive(bool value) 
        {
            if (this._grayOverlay != null) 
            {
                this._grayOverlay.gameObject.SetActive(value);
            }
        }

        protected override void OnPropertiesUpdated()
        {
            string labelText = this.WindowProperties.Description;
            // Example: a missing amount of 50 turns "<Amount>" into a space, the diamond sprite
            // from the Icons asset, and 50.
            _descriptionLabel.text = labelText.Replace("<Amount>", " <sprite=\"Icons\" name=\"diamond\"> " + this.WindowProperties.MissingDiamondAmount.ToString());

            this.WindowProperties.PremiumOptionUI.ExposeInCoreUICanvas();
			this.WindowProperties.PremiumOptionUI.PopupOptionButtonClicked += OnClickPremiumOption;

            CreateOfferElement(this.WindowProperties.IsLoading);
        }

        private void CreateOfferElement(bool isLoading)
        {
            // The previous card is destroyed first, so each update leaves exactly one offer card
            // in the container.
            if (_shopOfferUI != null) 
            {
                Destroy(_shopOfferUI.gameObject);
                _shopOfferUI = null;
            }
            
            _shopOfferUI = ShopOfferUI.Create(_prefabShopOfferUi, _container);
            _shopOfferUI.Initialize(this.WindowProperties.DiamondsOffer, isLoading);
            _shopOfferUI.OfferSelected += OnClickOfferSelected;
        }

        protected override void OnHide()
        {
			this.WindowProperties.PremiumOptionUI.ResetCanvas();
        }

        private void OnClickPremiumOption()
        {
            OnClickOfferSelected(this.WindowProperties.DiamondsOffer);
        }

        private void OnClickOfferSelected(ZALVITIX.GraphicNovelClient.Data.Offer shopOffer)
        {
            // Called without a null check, so the properties must supply OnClickBuyOfferButton
            // before any offer is chosen.
            this.WindowProperties.OnClickBuyOfferButton(shopOffer);

            if (OfferSelected != null)
            {
                OfferSelected(shopOffer);
            }  
        }
    }
}
