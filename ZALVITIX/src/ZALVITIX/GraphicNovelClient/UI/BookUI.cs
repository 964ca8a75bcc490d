/*
 * Shows one book tile whose banner is visible only when the book has a tag. A progress bar appears
 * only when the book counts as the player's own. The cover image is set whenever its asynchronous
 * load completes. Clicks raise BookSelected with the book stored at Initialize.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Core;
using ZALVITIX.Core.UI;
using System;
using System.Linq;
using ZALVITIX.GraphicNovel.Core;
using TMPro;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class BookUI: MonoBehaviour
	{
		[SerializeField]
		[Header("Banner")]
		private CanvasGroup _bannerCanvasGroup = null;
		[SerializeField]
		private TMP_Text _bannerTagLabel = null;
		[SerializeField]
		[Header("Book")]
		private Image _bookCoverImage = null;
		[SerializeField]
		private Button _button = null;
		[SerializeField]
		[Header("Progressbar")]
		private CanvasGroup _progressbarCanvasGroup = null;
		[SerializeField]
		private Slider _progressbarSlider = null;

		public event Action<Book> BookSelected;

		private Book _bookData = null;


		public static BookUI Create(BookUI prefab, Transform parent, bool addToBottom = true)
		{
			var bookUi = Instantiate(prefab);
			bookUi.transform.SetParent(parent, false);
			if (addToBottom)
			{
				bookUi.transform.SetAsLastSibling();
			}
			else
			{
				bookUi.transform.SetAsFirstSibling();
			}
			return bookUi;
		}

		public void Initialize(Book book, bool isMyBook)
		{
			// Stored so the click handler can report which book this tile shows.
			_bookData = book;

			ComparePlayerData();

			name = book.GetDisplayTitle();

			// Banner
			if (!string.IsNullOrEmpty(book.Tag))
			{
				// Only alpha changes, so a hidden banner or progress bar still takes up its place
				// in the layout.
				_bannerCanvasGroup.alpha = 1;
				_bannerTagLabel.text = book.Tag;
			}
			else
			{
				_bannerCanvasGroup.alpha = 0;
			}

			// Progressbar
			if (isMyBook)
			{
				_progressbarCanvasGroup.alpha = 1;
				// Slider clamps the progress to its own minimum and maximum.
				_progressbarSlider.value = book.GetProgress();
			}
			else
			{
				_progressbarCanvasGroup.alpha = 0;
			}

			// Clearing listeners first leaves exactly one click handler even if a tile is
			// initialized more than once.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(OnClickBook);

			// Load book cover image and set it
			book.BookCoverLoader.GetImageAsync().Done(
				sprite =>
				{
					// The cover arrives through the load's Done callback, which may run after
					// Initialize has returned.
					SetBookCoverSprite(sprite);
				});
		}

		private void ComparePlayerData()
		{
		}

		private void SetBookCoverSprite(Sprite sprite)
		{
			_bookCoverImage.sprite = sprite;
		}

		private void OnClickBook()
		{
			// Logs the chapter count of the clicked book before passing it on.
			Debug.Log("Clicked >> Open Chapterselection with " + _bookData.Chapters.Count());

			if (BookSelected != null)
			{
				BookSelected(_bookData);
			}
		}
	}
}
