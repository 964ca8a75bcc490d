/*
 * Holds the featured banners. SetFeaturedBooks first destroys the banners made by the previous
 * call, then creates one FeaturedBookUI per book in enumeration order. It tracks each banner in a
 * list and forwards its selection through BookSelected, so callers listen on this controller
 * rather than on single banners.
 */
using UnityEngine;
using ZALVITIX.GraphicNovelClient.UI;
using System;
using System.Collections.Generic;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Core.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class FeaturedBooksBannerUIController: MonoBehaviour
	{
		[SerializeField]
		[Header("Prefab")]
		private FeaturedBookUI _prefabFeaturedBookUI = null;
		[SerializeField]
		private RectTransform _transformContainer = null;

		public event Action<Book> BookSelected;

		/// <summary>
		/// Tracks every banner created here so the next SetFeaturedBooks call can destroy them.
		/// </summary>
		private List<FeaturedBookUI> _featuredBooks = new List<FeaturedBookUI>();
		private Coroutine _scollCoroutine;


		public static FeaturedBooksBannerUIController Create(FeaturedBooksBannerUIController prefab, Transform parent, bool addToBottom = true)
		{
			var uiController = Instantiate(prefab);
			uiController.transform.SetParent(parent, false);
			if (addToBottom)
			{
				uiController.transform.SetAsLastSibling();
			}
			else
			{
				uiController.transform.SetAsFirstSibling();
			}
			return uiController;
		}

		public void SetFeaturedBooks(IEnumerable<Book> books)
		{
			// Removing first keeps repeated calls from piling up banners; an empty book list
			// leaves the container empty.
			RemoveFeaturedBooks();

			foreach (Book book in books)
			{
				var featuredBook = FeaturedBookUI.Create(_prefabFeaturedBookUI, _transformContainer);
				featuredBook.BookSelected += OnBookSelected;
				featuredBook.Initialize(book);
				// The object is named after the book's display title once the banner is set up.
				featuredBook.name = book.GetDisplayTitle();

				_featuredBooks.Add(featuredBook);
			}
		}

		private void RemoveFeaturedBooks()
		{
			if (_featuredBooks != null && _featuredBooks.Count > 0)
			{
				foreach (FeaturedBookUI featuredBook in _featuredBooks)
				{
					featuredBook.Remove();
				}
				// The list is cleared after destroying, so it never keeps references to destroyed
				// banners.
				_featuredBooks.Clear();
			}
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
