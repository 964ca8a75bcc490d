/*
 * Shows one promotional banner for a book. Its button raises BookSelected with the book captured
 * at Initialize. The banner image is applied once its asynchronous load completes, with the aspect
 * fitter set from the image size.
 */
using UnityEngine;
using ZALVITIX.GraphicNovel.Core;
using UnityEngine.UI;
using System;
using ZALVITIX.GraphicNovel.BookStore;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class FeaturedBookUI : MonoBehaviour
	{
		[SerializeField]
		private Button _featuredBookButton = null;
		[SerializeField]
		private Image _featuredBookBackground = null;
		[SerializeField]
		private AspectRatioFitter _aspectRatioFitter = null;

		public event Action<Book> BookSelected;

		public static FeaturedBookUI Create(FeaturedBookUI prefab, Transform parent)
		{
			var featuredBookUi = Instantiate(prefab);
			featuredBookUi.transform.SetParent(parent, false);

			return featuredBookUi;
		}

		public void Initialize(Book book)
		{
			// The lambda captures the book, so no field is needed to know which book was clicked.
			_featuredBookButton.onClick.AddListener(() => {
				OnBookSelected(book);
			});

			// Load book promotion banner image and set it
			book.BookPromotionBannerLoader.GetImageAsync().Done(
				sprite =>
				{
					SetBookPromotionBannerSprite(sprite);
				});
		}

		public void Remove()
		{
			// Destroys the whole banner object, which the banner controller does for each banner
			// it tracks.
			Destroy(gameObject);
		}

		private void SetBookPromotionBannerSprite(Sprite sprite)
		{
			_featuredBookBackground.sprite = sprite;
			_aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
			// A 1200 by 400 sprite gives a ratio of 3; EnvelopeParent then scales the image to
			// cover the parent at that ratio, cutting off the overflow.
			_aspectRatioFitter.aspectRatio = sprite.rect.width / sprite.rect.height;
		}

		private void OnBookSelected(Book book)
		{
			if (BookSelected != null)
			{
				BookSelected(book);
			}
		}
	}
}
