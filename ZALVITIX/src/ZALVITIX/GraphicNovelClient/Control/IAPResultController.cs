/*
 * Shows the result popup and plays a sound after an in-app purchase succeeds or fails. Both paths
 * build the same text from the offer's key and diamond amounts, with each positive amount followed
 * by its sprite tag. Both show the same popup whose Ok button plays a button sound.
 */
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.GraphicNovelClient.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class IAPResultController
    {
        private readonly CoreUIController _coreUIController;
        private readonly IAudioSFXPlayer _sfxPlayer;

        public IAPResultController(
            CoreUIController coreUIController,
            IAudioSFXPlayer sfxPlayer)
        {
            _coreUIController = coreUIController;
            _sfxPlayer = sfxPlayer;
        }

        public void OnPurchaseSucceeded(Offer offer, string receipt, bool isSandbox)
        {
            Offer.CurrencyQuantity currencyAmount = offer.CurrencyAmounts;

            // Zero or negative amounts give empty text. For example, Keys = 5 gives "5" plus the
            // key sprite tag.
            string keysText = currencyAmount.Keys <= 0 ? string.Empty : currencyAmount.Keys.ToString() + " <sprite=\"Icons\" name=\"key\">";
            string diamondsText = currencyAmount.Diamonds <= 0 ? string.Empty : currencyAmount.Diamonds.ToString() + " <sprite=\"Icons\" name=\"diamond\">";
            // When both amounts are positive, diamonds come first, then a line break, then keys.
            // When only one is positive, the other adds nothing; with neither, the text is empty.
            string currencyText = (keysText != string.Empty && diamondsText != string.Empty) ? diamondsText + "\n" + keysText : diamondsText + keysText;

            // The diamond sound takes priority when both currencies are present, and no sound
            // plays when both texts are empty.
            if (!string.IsNullOrWhiteSpace(diamondsText))
            {
                _sfxPlayer.Play(AudioConstants.UISounds.PurchaseConfirmation.Diamond);
            }
            else if (!string.IsNullOrWhiteSpace(keysText))
            {
                _sfxPlayer.Play(AudioConstants.UISounds.PurchaseConfirmation.Key);
            }

            var popupProperties = new Core.UI.ConfirmationDialogPopupProperties
            {
                HeadlineText = "Purchase Success!",
                DialogText = "Have fun playing! You recieved\n" + currencyText,
                ConfirmButtonText = "Ok",
                OnClickConfirmButton = OnConfirm,
                CanBeDismissed = true
            };
            _coreUIController.ShowPopup("Popups.ConfirmCurrency", popupProperties);
        }

        public void OnPurchaseFailed(Offer offer)
        {
            // Logs the offer before the popup is built.
            Debug.Log("Open Dialog: Purchse Failed: " + offer.ToString());
            Offer.CurrencyQuantity currencyAmount = offer.CurrencyAmounts;
            string keysText = currencyAmount.Keys <= 0 ? string.Empty : currencyAmount.Keys.ToString() + " <sprite=\"Icons\" name=\"key\">";
            string diamondsText = currencyAmount.Diamonds <= 0 ? string.Empty : currencyAmount.Diamonds.ToString() + " <sprite=\"Icons\" name=\"diamond\">";
            string currencyText = (keysText != string.Empty && diamondsText != string.Empty) ? diamondsText + "\n" + keysText : diamondsText + keysText;
            // The failure path always plays the popup sound, whatever the amounts are.
            _sfxPlayer.Play(ZALVITIX.GraphicNovel.Audio.AudioConstants.UISounds.Show.Popup);
            var popupProperties = new Core.UI.ConfirmationDialogPopupProperties
            {
                HeadlineText = "Purchase failed",
                DialogText = "We are sorry. Your purchase of the following items could not finish.\n" + currencyText,
                ConfirmButtonText = "Ok",
                OnClickConfirmButton = OnConfirm,
                CanBeDismissed = true
            };
            // Uses the same popup key and confirm callback as the success path.
            _coreUIController.ShowPopup("Popups.ConfirmCurrency", popupProperties);
        }

        private void OnConfirm()
        {
            _sfxPlayer.Play(ZALVITIX.GraphicNovel.Audio.AudioConstants.UISounds.Button.PressNegative);
        }
    }
}
