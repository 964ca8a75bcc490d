/*
 * Fills a chapter-reward popup with fixed headline and button text, the chapter's display title
 * wrapped in the BookTitle TMP style, and the bonus amount next to a diamond sprite. Both the
 * confirm button and the overlay button hide the popup first and then call their own optional
 * callback from the properties.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using ZALVITIX.Core.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ChapterRewardPopupUI : ZALVITIX.Mobile.OverlayWindowBase<ChapterRewardPopupProperties>
    {
        // Image
        [SerializeField, Header("Image")]
        private Image _rewardImage;

        // Labels
        [SerializeField, Header("Labels")]
        private TMP_Text _headlineLabel;
        [SerializeField]
        private TMP_Text _messageLabel;
        [SerializeField]
        private TMP_Text _rewardLabel;

        // Buttons
        [SerializeField]
        private Button _confirmButton;
        [SerializeField]
        private TMP_Text _confirmButtonLabel;
        [SerializeField]
        private Button _overlayButton;

        public override string WindowID { get { return "Popups.ChapterReward";}}
        public override bool CanUserDismiss { get{ return true; } }

        protected override void OnPropertiesUpdated()
        {
            // With no sprite given, the image keeps whatever sprite it already shows.
            if (this.WindowProperties.RewardSprite != null)
            {
                _rewardImage.sprite = this.WindowProperties.RewardSprite;
            }

            _headlineLabel.text = "Chapter complete";

            string bookTitle = this.WindowProperties.Chapter.GetDisplayTitle();
            bookTitle = TextmeshProUtils.EncloseStringWithTMPStyle(bookTitle, "BookTitle");
            _messageLabel.text = string.Format("Congratulations! You've earned a reward for finishing {0}.", bookTitle);

            // Example: a BonusAmount of 25 renders as two lines, "You earned:" and then the
            // diamond icon from the Icons sprite asset followed by 25.
            _rewardLabel.text = "You earned:" + System.Environment.NewLine 
                + "<sprite=\"Icons\" name=\"diamond\"> " + this.WindowProperties.BonusAmount.ToString();

            _confirmButtonLabel.text = "Ok";

            // Listeners are removed before adding so repeated property updates leave a single
            // handler on each button.
            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(OnClickOkButton);
            _overlayButton.onClick.RemoveAllListeners();
            _overlayButton.onClick.AddListener(OnClickOverlayButton);
        }

        private void OnClickOkButton()
        {
            this.Hide(true);

            if (this.WindowProperties.OnClickConfirmButton != null)
            {
                this.WindowProperties.OnClickConfirmButton();
            }
        }

        private void OnClickOverlayButton()
        {
            this.Hide(true);

            if (this.WindowProperties.OnClickOverlayButton != null)
            {
                this.WindowProperties.OnClickOverlayButton();
            }
        }
    }
}
