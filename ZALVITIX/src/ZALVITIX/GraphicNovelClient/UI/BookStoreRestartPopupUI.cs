/*
 * Builds a restart popup with fixed English texts for two options, restarting the whole book or
 * only the current chapter, and passes button clicks on to callbacks held in the window
 * properties. OnPropertiesUpdated fills the labels, shows each option's premium cost block only
 * when that cost is nonzero, and hooks the three buttons. Each restart handler unhooks its own
 * listener before invoking its callback. After that, further taps on that button do nothing until
 * properties are updated again. The overlay button keeps its listener and forwards every click.
 */
using UnityEngine;
using ZALVITIX.Mobile;
using TMPro;
using UnityEngine.UI;
using ZALVITIX.Core.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class BookStoreRestartPopupUI : OverlayWindowBase<BookStoreRestartPopupProperties>
	{
		[SerializeField]
		[Header("Labels")]
		private TMP_Text _restartBookHeadline = null;
		[SerializeField]
		private TMP_Text _restartBookMessage = null;
		[SerializeField]
		private TMP_Text _restartChapterHeadline = null;
		[SerializeField]
		private TMP_Text _restartChapterMessage = null;

		[SerializeField]
		[Header("Buttons")]
		private Button _overlayButton = null;

		[SerializeField]
		private Button _restartBookButton = null;
		[SerializeField]
		private TMP_Text _restartBookButtonLabel = null;
		[SerializeField]
		private CanvasGroup _restartBookPremiumCanvasGroup = null;
		[SerializeField]
		private TMP_Text _restartBookPremiumCostLabel = null;

		[SerializeField]
		private Button _restartChapterButton = null;
		[SerializeField]
		private TMP_Text _restartChapterButtonLabel = null;
		[SerializeField]
		private CanvasGroup _restartChapterPremiumCanvasGroup = null;
		[SerializeField]
		private TMP_Text _restartChapterPremiumCostLabel = null;

		/// <summary>
		/// Constant key for this popup, returned as the string "Popups.BookStoreRestart".
		/// </summary>
		public override string WindowID
		{
			get
			{
				return "Popups.BookStoreRestart";
			}
		}
		/// <summary>
		/// Returns true, so the user is allowed to dismiss this popup.
		/// </summary>
		public override bool CanUserDismiss
		{
			get
			{
				return true;
			}
		}

		protected override void OnPropertiesUpdated()
		{
			_restartBookHeadline.text = "Restart book";
			_restartBookMessage.text = "Restart book resets your progress back to Chapter 1. All purchases are saved.";

			_restartBookButtonLabel.text = "Restart book";

			// A cost of exactly 0 hides the premium cost group; any other value, e.g. 50, shows
			// the group and writes "50" into the cost label.
			if (WindowProperties.BookRestartCost == 0)
			{
				_restartBookPremiumCanvasGroup.DisableCanvasGroup();
			}
			else
			{
				_restartBookPremiumCanvasGroup.EnableCanvasGroup();
				_restartBookPremiumCostLabel.text = WindowProperties.BookRestartCost.ToString();
			}

			_restartBookButton.onClick.AddListener(OnClickRestartBookButton);

			_restartChapterHeadline.text = "Restart Chapter";
			_restartChapterMessage.text = "Resets progress to the beginning of the current chapter.";
			_restartChapterButtonLabel.text = "Restart chapter";

			// The chapter option follows the same rule on its own cost, so the two options can
			// show or hide their premium blocks independently.
			if (WindowProperties.ChapterRestartCost == 0)
			{
				_restartChapterPremiumCanvasGroup.DisableCanvasGroup();
			}
			else
			{
				_restartChapterPremiumCanvasGroup.EnableCanvasGroup();
				_restartChapterPremiumCostLabel.text = WindowProperties.ChapterRestartCost.ToString();
			}

			_restartChapterButton.onClick.AddListener(OnClickRestartChapterButton);

			_overlayButton.onClick.AddListener(OnClickOverlayButton);
		}

		private void OnClickRestartBookButton()
		{
			// The listener is removed before the callback runs, so a quick double tap reaches the
			// callback at most once per registration.
			_restartBookButton.onClick.RemoveListener(OnClickRestartBookButton);

			// The callback is optional; when it is null the click only unhooks the button.
			if (WindowProperties.OnClickRestartBookButton != null)
			{
				WindowProperties.OnClickRestartBookButton();
			}
		}

		private void OnClickRestartChapterButton()
		{
			_restartChapterButton.onClick.RemoveListener(OnClickRestartChapterButton);

			if (WindowProperties.OnClickRestartChapterButton != null)
			{
				WindowProperties.OnClickRestartChapterButton();
			}
		}

		private void OnClickOverlayButton()
		{
			// The overlay listener is never removed here, so every tap on the backdrop reaches
			// this callback when one is set.
			if (WindowProperties.OnClickOverlayButton != null)
			{
				WindowProperties.OnClickOverlayButton();
			}
		}
	}
}
