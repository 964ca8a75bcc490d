/*
 * Builds the book store snapshot. Each entry under "books" goes through the injected book
 * deserializer, each entry under "sections" becomes a titled list of book IDs, and "timestamp" is
 * read as epoch milliseconds. A missing "books" or "sections" array gives an empty list instead of
 * an error.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using System.Collections.Generic;

namespace ZALVITIX.GraphicNovel.IO
{
	public class BookStoreDataJsonDeserializer : IJsonDeserializer<BookStoreData>
	{
		private readonly IJsonDeserializer<Book> _bookDeserializer;

		public BookStoreDataJsonDeserializer(IJsonDeserializer<Book> bookDeserializer)
		{
			_bookDeserializer = bookDeserializer;
		}
		
		public BookStoreData FromJson(JToken json)
		{
			var books = new List<Book>();
			var bookListJson = json.Value<JArray>("books");
			if (bookListJson != null)
			{
				foreach (JToken bookJson in bookListJson)
				{
					Book book = _bookDeserializer.FromJson(bookJson);
					// Books that the inner deserializer returns as null are dropped, so the list
					// can be shorter than the JSON array.
					if (book != null)
					{
						books.Add(book);
					}
				}
			}
			
			var sections = new List<BookStoreSection>();
			var sectionListJson = json.Value<JArray>("sections");
			if (sectionListJson != null)
			{
				foreach(JToken sectionJson in sectionListJson)
				{
					sections.Add(ReadSectionFromJson(sectionJson));
				}
			}

			var timestamp = Timestamp.FromEpochMs(json.Value<long>("timestamp"));
			return new BookStoreData(books, sections, timestamp);
		}

		/// <summary>
		/// A section refers to books by ID only; nothing here checks that each ID matches a parsed
		/// book.
		/// </summary>
		private BookStoreSection ReadSectionFromJson(JToken sectionJson)
		{
			string title = sectionJson.Value<string>("title");			
			var bookIDs = new List<string>();
			var bookIDListJson = sectionJson.Value<JArray>("books");
			if (bookIDListJson != null)
			{
				foreach(var bookIDJson in bookIDListJson)
				{
					bookIDs.Add(bookIDJson.Value<string>());
				}
			}
			return new BookStoreSection()
			{
				Title = title,
				BookIDs = bookIDs
			};
		}
	}
}
