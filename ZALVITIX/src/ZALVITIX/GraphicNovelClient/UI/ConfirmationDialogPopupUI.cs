/*
 * Renders a generic confirmation dialog from its properties. Headline and message labels are shown
 * only when their text has non-whitespace content, the confirm button falls back to a default
 * label, and the cancel button is shown or hidden with the padding of both button layout groups
 * adjusted to match. The labels and the two buttons are null-checked, so a prefab may leave them
 * out, though a present button needs its label and, for cancel, both layout groups. Confirm hides
 * the dialog only when it is dismissible and then calls its callback; cancel always hides before
 * calling.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// Popup UI element that represents a yes/no/cancel prompt with configurable text.
    /// </summary>
    public class ConfirmationDialogPopupUI : ZALVITIX.Mobile.OverlayWindowBase<ZALVITIX.Core.UI.ConfirmationDialogPopupProperties>
    {
        // Labels
        [SerializeField, Header("Popup Labels")]
        private Text _headlineLabel;
        [SerializeField]
        private Text _messageLabel;

        // Buttons
        [SerializeField, Header("Buttons")]
        private Button _confirmationButton;
        [SerializeField]
        private Text _confirmationButtonLabel;
        [SerializeField]
        private HorizontalLayoutGroup _confirmationButtonHLG;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private Text _cancelButtonLabel;
        [SerializeField]
        private HorizontalLayoutGroup _cancelButtonHLG;

        public override string WindowID { get { return "Popups.ConfirmationDialog";}}
        /// <summary>
        /// Also governs OnClickConfirmButton, which hides the dialog only when this is true.
        /// </summary>
        public override bool CanUserDismiss { get{ return this.WindowProperties.CanBeDismissed; } }

        protected override void OnPropertiesUpdated() 
        {
            if (this._headlineLabel != null)
            {
                if (string.IsNullOrWhiteSpace(this.WindowProperties.HeadlineText))
                {
                    this._headlineLabel.gameObject.SetActive(false);
                }
                else
                {
                    this._headlineLabel.gameObject.SetActive(true);
                    this._headlineLabel.text = this.WindowProperties.HeadlineText;
                }
            }
            if (this._messageLabel != null)
            {
                if (string.IsNullOrWhiteSpace(this.WindowProperties.DialogText))
                {
                    this._messageLabel.gameObject.SetActive(false);
                }
                else
                {
                    this._messageLabel.gameObject.SetActive(true);
                    this._messageLabel.text = this.WindowProperties.DialogText;
                }
            }
            
            if (this._confirmationButton != null)
            {
                if (string.IsNullOrWhiteSpace(this.WindowProperties.ConfirmButtonText))
                {
                    // A null, empty or whitespace-only confirm text falls back to this default
                    // label.
                    this._confirmationButtonLabel.text = "确定";
                }
                else
                {
                    this._confirmationButtonLabel.text = this.WindowProperties.ConfirmButtonText;
                }

                // Removing before adding leaves exactly one confirm handler however many times the
                // properties are updated.
                this._confirmationButton.onClick.RemoveAllListeners();
                this._confirmationButton.onClick.AddListener(OnClickConfirmButton);
            }

            if (this._cancelButton != null)
            {
                if (string.IsNullOrWhiteSpace(this.WindowProperties.ConfirmButtonText)
                    || this.WindowProperties.OnClickCancelButton == null)
                {
                    this._cancelButton.interactable = false;
                    this._cancelButton.onClick.RemoveAllListeners();
                    this._cancelButton.gameObject.SetActive(false);
                }
                else
                {
                    this._cancelButton.gameObject.SetActive(true);
                    this._cancelButton.interactable = true;
                    this._cancelButtonLabel.text = this.WindowProperties.CancelButtonText;
                    this._cancelButton.onClick.RemoveAllListeners();
                    this._cancelButton.onClick.AddListener(OnClickCancelButton);
                }

                // Both button layout groups get 80 on each side while cancel is showing, 230 when
                // confirm stands alone. IsActive also needs the button active in the hierarchy, so
                // while the dialog itself is inactive the 230 value is chosen.
                int padding = this._cancelButton.IsActive() ? 80 : 230;

                _confirmationButtonHLG.padding = new RectOffset(padding, padding, 0, 0);
                _cancelButtonHLG.padding = new RectOffset(padding, padding, 0, 0);
            }        
        }
        
        private void OnClickConfirmButton()
        {
            // A non-dismissible dialog stays open after confirm, and the callback still runs.
            if (this.WindowProperties.CanBeDismissed)
            {
                this.Hide(true);
            }
            
            if (this.WindowProperties.OnClickConfirmButton != null)
            {
                this.WindowProperties.OnClickConfirmButton();
            }
        }

        private void OnClickCancelButton()
        {
            // Cancel hides the dialog regardless of CanBeDismissed, then calls the callback if one
            // is set.
            this.Hide(true);
            
            if (this.WindowProperties.OnClickCancelButton != null)
            {
                this.WindowProperties.OnClickCancelButton();
            }
        }
    }
}
