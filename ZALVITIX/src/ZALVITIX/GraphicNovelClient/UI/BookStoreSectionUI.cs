/*
 * Creates one titled row of book tiles and re-raises each tile's selection as its own BookSelected
 * event. Create places the row under a parent, and Initialize then names it and fills its tiles.
 */
using UnityEngine;
using ZALVITIX.Core;
using TMPro;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.Core;
using ZALVITIX.Core.UI;
using System.Collections.Generic;
using System;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class BookStoreSectionUI : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text _categoryLabel = null;
		[SerializeField]
		[Header("Book UI")]
		private BookUI _prefabBookUi = null;
		[SerializeField]
		private RectTransform _bookContainer = null;

		public event Action<Book> BookSelected;


		/// <summary>
		/// SetParent with false keeps the prefab's local layout values, and addToBottom picks last
		/// or first sibling, which decides the row's position in a layout.
		/// </summary>
		public static BookStoreSectionUI Create(BookStoreSectionUI prefab, Transform parent, bool addToBottom = true)
		{
			var bookCategoryUiObject = Instantiate(prefab);
			bookCategoryUiObject.transform.SetParent(parent, false);
			if (addToBottom)
			{
				bookCategoryUiObject.transform.SetAsLastSibling();
			}
			else
			{
				bookCategoryUiObject.transform.SetAsFirstSibling();
			}
			return bookCategoryUiObject;
		}

		public void Initialize(string categoryLabel, IEnumerable<Book> books, bool isPlayerCategory = false)
		{
			// The object name carries the label, e.g. "Book Category: My Books".
			name = "Book Category: " + categoryLabel;
			_categoryLabel.text = categoryLabel;

			CreateBookUi(books, isPlayerCategory);
		}

		private void CreateBookUi(IEnumerable<Book> books, bool isPlayerCategory)
		{
			foreach (Book book in books)
			{
				// Each tile is appended last, so tiles appear in the order the books are
				// enumerated.
				BookUI bookUi = BookUI.Create(_prefabBookUi, _bookContainer, true);

				bookUi.BookSelected += OnBookSelected;

				bookUi.Initialize(book,isPlayerCategory);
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
