/*
 * Shows a popup for missing keys with a description naming the shortfall and one shop offer card
 * for the key offer. Selecting the card calls the buy callback from the properties and then raises
 * OfferSelected with the same offer; the gray overlay can be toggled to show a loading spinner.
 */
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using ZALVITIX.GraphicNovelClient.Data;
using System;
using TMPro;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class OutOfKeysPopupUI : ZALVITIX.Mobile.OverlayWindowBase<OutOfKeysPopupProperties>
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
    
        private List<ShopOfferUI> _shopOfferUIList = new List<ShopOfferUI>();

        public override string WindowID { get { return "Popups.OutOfKeys"; } }
        public override bool CanUserDismiss { get { return true; } }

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

            // Example: a missing amount of 3 replaces "<Amount>" with a space, the key sprite from
            // the Icons asset, and 3.
            _descriptionLabel.text = labelText.Replace("<Amount>", " <sprite=\"Icons\" name=\"key\"> " + this.WindowProperties.MissingKeyAmount.ToString());
            CreateOfferElements(this.WindowProperties.IsLoading);
        }

        private void CreateOfferElements(bool isLoading)
        {
            // Cards from an earlier update are destroyed and dropped from the list, so after each
            // update it holds exactly one card.
            if (_shopOfferUIList != null && _shopOfferUIList.Capacity > 0)
            {
                foreach (var element in _shopOfferUIList)
                {
                    Destroy(element.gameObject);
                }
                _shopOfferUIList.Clear();
            }
            
            ShopOfferUI shopOfferUI = ShopOfferUI.Create(_prefabShopOfferUi, _container);
            shopOfferUI.Initialize(this.WindowProperties.KeyOffer, isLoading);
            shopOfferUI.OfferSelected += OnClickOfferSelected;
            _shopOfferUIList.Add(shopOfferUI);
        }

        private void OnClickOfferSelected(ZALVITIX.GraphicNovelClient.Data.Offer shopOffer)
        {
            // OnClickBuyOfferButton is invoked unchecked, so it must be set; the event fires only
            // after it returns.
            this.WindowProperties.OnClickBuyOfferButton(shopOffer);

            if (OfferSelected != null)
            {
                OfferSelected(shopOffer);
            }  
        }
    }
}
