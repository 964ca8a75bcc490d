/*
 * Builds the book store screen from the window properties, rebuilding everything on each update.
 * It clears the old content, then creates a featured banner from the promoted books. It adds a "My
 * Books" section of pinned books, followed by one section per configured store section in the
 * given order. Selections from the banner and from every section all arrive at OnBookSelected,
 * which passes the book to the properties' callback.
 */
using UnityEngine;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.Core;
using ZALVITIX.Mobile;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class BookStoreScreenUI : OverlayWindowBase<BookStoreScreenProperties>
	{
		[SerializeField]
		[Header("Prefabs")]
		private FeaturedBooksBannerUIController _prefabFeaturedBookBanner = null;
		[SerializeField]
		private BookStoreSectionUI _prefabSectionUI = null;

		[SerializeField]
		private RectTransform _featuredBooksBannerContainer = null;
		[SerializeField]
		private RectTransform _bookCategoriesContainer = null;

		private FeaturedBooksBannerUIController _featuredBooksBannerUiController;

		public override string WindowID
		{
			get
			{
				return "Screens.BookStore";
			}
		}
		public override bool CanUserDismiss
		{
			get
			{
				return false;
			}
		}

		protected override void OnPropertiesUpdated()
		{
			// Clearing first stops repeated property updates from stacking duplicate banners and
			// sections in the containers.
			ResetContent();
			CreateBookStoreContent(WindowProperties.Books, WindowProperties.Sections);
		}

		private void CreateBookStoreContent(IBaseContainer<Book> books, IEnumerable<BookStoreSection> sections)
		{
			_featuredBooksBannerUiController = FeaturedBooksBannerUIController.Create(_prefabFeaturedBookBanner, _featuredBooksBannerContainer);
			_featuredBooksBannerUiController.BookSelected += OnBookSelected;
			_featuredBooksBannerUiController.SetFeaturedBooks(GetFeaturedBooks(books));

			CreateSections(books, sections);
		}

		private void CreateSections(IBaseContainer<Book> books, IEnumerable<BookStoreSection> sections)
		{
			// Create generic sections
			CreateSection("My Books", GetMyBooks(books), true);

			// Create all sections
			foreach (BookStoreSection section in sections)
			{
				// The IDs are looked up in the full book container lazily, when the section
				// enumerates them, and keep the order listed in the section.
				IEnumerable<Book> sectionBooks = section.BookIDs.Select(id => books.Get(id));
				CreateSection(section.Title, sectionBooks);
			}
		}

		private void CreateSection(string sectionTitle, IEnumerable<Book> books, bool isPlayerCategory = false)
		{
			var bookCategoryUiObject = BookStoreSectionUI.Create(_prefabSectionUI, _bookCategoriesContainer);
			bookCategoryUiObject.BookSelected += OnBookSelected;
			// isPlayerCategory is true only for "My Books", which makes its tiles show a progress
			// bar.
			bookCategoryUiObject.Initialize(sectionTitle, books, isPlayerCategory);
		}

		private void ResetContent()
		{
			// Delete all Featured Book UI
			for (int i = 0; i < _featuredBooksBannerContainer.childCount; i++)
			{
				// Destroy is deferred until the end of the frame, so childCount stays the same
				// during the loop and every child is reached.
				Destroy(_featuredBooksBannerContainer.GetChild(i).gameObject);
			}

			// Delete all Category UI
			for (int i = 0; i < _bookCategoriesContainer.childCount; i++)
			{
				Destroy(_bookCategoriesContainer.GetChild(i).gameObject);
			}
		}

		private void OnBookSelected(Book book)
		{
			// WindowProperties is checked too, so a selection arriving while no properties are set
			// is ignored.
			if (WindowProperties != null && WindowProperties.OnBookSelected != null)
			{
				WindowProperties.OnBookSelected(book);
			}
		}

		private IEnumerable<Book> GetFeaturedBooks(IEnumerable<Book> books)
		{
			// Featured books are the promoted ones; "My Books" below takes the pinned ones.
			return books.Where(b => b.IsPromoted);
		}

		private IEnumerable<Book> GetMyBooks(IEnumerable<Book> books)
		{
			return books.Where(b => b.IsPinned);
		}
	}
}
