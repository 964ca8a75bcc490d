/*
 * Drives one shop offer tile in the Unity UI. Create instantiates the prefab under a parent and
 * puts it at either end of the sibling list. Initialize then fills the tile in one of two states:
 * a blank, non-clickable placeholder while loading, or the offer's icon, currency amount and price
 * with a live button. A click raises OfferSelected with the offer from the most recent Initialize,
 * so Initialize must run before the tile can be used.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ZALVITIX.Mobile;
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovelClient.Data;
namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ShopOfferUI : MonoBehaviour
    {
        [SerializeField]
        Image _currencyImage;
        [SerializeField]
        TMP_Text _currencyLabel;
        [SerializeField]
        Image _illustration;
        [SerializeField]
        TMP_Text _priceLabel;
        [SerializeField]
        Button _button;
        [SerializeField]
        Image _backgroundImage;

        [Header("Icons")]
        [SerializeField]
        Sprite _diamondSprite;
        [SerializeField]
        Sprite _keySprite;
        Offer _offer;
        public event Action<Offer> OfferSelected;
        public static ShopOfferUI Create(ShopOfferUI prefab, Transform parent, bool addToBottom = true)
        {
            // Instantiate copies the prefab, so every tile gets its own components and listeners.
            var instance = Instantiate(prefab);
            // Passing false keeps the prefab's local position, scale and anchors rather than
            // keeping its world position, which is what a layout under a UI parent needs.
            instance.transform.SetParent(parent, false);
            // Sibling order sets both layout order and draw order under the parent; the default
            // appends, and false puts the tile before all its existing siblings.
            if (addToBottom)
            {
                instance.transform.SetAsLastSibling();
            }
            else
            {
                instance.transform.SetAsFirstSibling();
            }
            return instance;
        }
        public void Initialize(Offer offer, bool isLoading)
        {
            _offer = offer;
            // The icon only loads for a real offer with a loader. The sprite is assigned whenever
            // the async load completes, which can be after this method has returned.
            if (offer.IconImageLoader != null && !isLoading)
            {
                offer.IconImageLoader.GetImageAsync().Done(sprite =>
                {
                    _illustration.sprite = sprite;
                });
            }
            else
            {
                // With no icon to show, the image is made fully transparent so an empty or stale
                // sprite does not appear.
                _illustration.color = UIConstants.Color.transparent;
            }

            if (isLoading)
            {
                gameObject.name = "Loading Offer";
                if (_currencyImage != null)
                {
                    _currencyImage.sprite = null;
                    _currencyImage.color = UIConstants.Color.transparent;
                }
                if (_priceLabel != null)
                {
                    _priceLabel.text = string.Empty;
                }
                if (_currencyLabel != null)
                {
                    _currencyLabel.text = string.Empty;
                }
                if (_button != null)
                {
                    // Clearing listeners here means a tile that is switched back to loading can no
                    // longer raise OfferSelected.
                    _button.onClick.RemoveAllListeners();
                    // ColorBlock is a struct that comes back as a copy, so a whole new block is
                    // assigned. It keeps the existing values but sets the disabled tint to white.
                    // Because the button is made non-interactable below, white leaves the loading
                    // tile untinted.
                    _button.colors = new ColorBlock()
                    {
                        highlightedColor = _button.colors.highlightedColor,
                        normalColor = _button.colors.normalColor,
                        pressedColor = _button.colors.pressedColor,
                        disabledColor = UnityEngine.Color.white,
                        colorMultiplier = _button.colors.colorMultiplier,
                        fadeDuration = _button.colors.fadeDuration
                    };
                }
                if (_backgroundImage != null)
                {
                    _backgroundImage.color = UIConstants.Color.LtBlue(0.54f);
                }
            }
            else
            {
                // Only the first currency is shown. An offer with no currencies falls back to
                // default(IngameCurrency).
                var currency = offer.Currencies.Count() > 0
                                ? offer.Currencies.First()
                                : default(IngameCurrency);

                // Names the object after the amount and code, e.g. an amount of 50 gives "Offer:
                // 50 " followed by the code.
                gameObject.name = string.Format("Offer: {0} {1}", currency.Amount, currency.Code);
                // The code chooses the currency icon. Any other code leaves the sprite as it was.
                switch (currency.Code)
                {
                    case "VCDIA":
                        _currencyImage.sprite = _diamondSprite;
                        break;
                    case "VCKEY":
                        _currencyImage.sprite = _keySprite;
                        break;
                }
                if (_currencyLabel != null)
                {
                    // A non-positive amount shows no number, e.g. 0 gives an empty label and 50
                    // gives "50".
                    _currencyLabel.text = currency.Amount <= 0
                        ? string.Empty
                        : currency.Amount.ToString();
                }
                if (_priceLabel != null)
                {
                    _priceLabel.text = offer.PriceLabel;
                }
                if (_button != null)
                {
                    // Clearing first keeps a single listener when Initialize is called again on
                    // the same tile, so one click raises OfferSelected once.
                    _button.onClick.RemoveAllListeners();
                    _button.onClick.AddListener(OnClickShopOffer);
                }
            }
            // Font sizes are set after both branches, so loading and loaded tiles end up with the
            // same sizes.
            if (_currencyLabel != null)
            {
                _currencyLabel.fontSize = 60;
            }
            if (_priceLabel != null)
            {
                _priceLabel.fontSize = 72;
            }
            if (_button != null)
            {
                // Loading tiles have no listener, and disabling the button also stops its press
                // visuals.
                _button.interactable = !isLoading;
            }
        }

        /// <summary>
        /// Button handler added by Initialize. It passes on the stored offer; the null check skips
        /// raising the event when nothing has subscribed.
        /// </summary>
        void OnClickShopOffer()
        {
            if (OfferSelected != null)
            {
                OfferSelected(_offer);
            }
        }
    }
}
