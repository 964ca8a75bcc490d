/*
 * Snapshot of the store: its books, its sections and the timestamp that BookStoreDataSource
 * compares to choose the newest data.
 */
using ZALVITIX.Core.Utils;
using System.Collections.Generic;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public class BookStoreData
    {
        public BookStoreData(IEnumerable<Book> books, IEnumerable<BookStoreSection> sections, Timestamp timestamp)
        {
            // Copies the sequences into new lists, so later changes to the caller's collections do
            // not reach this snapshot.
            Books = new List<Book>(books);
            Sections = new List<BookStoreSection>(sections);
            Timestamp = timestamp;
        }

        public IEnumerable<Book> Books { get; private set; }
        public IEnumerable<BookStoreSection> Sections { get; private set; }
        public Timestamp Timestamp { get; private set; }

        public static BookStoreData CreateEmpty()
        {
            // The epoch-zero timestamp is the baseline that any data with a later timestamp
            // replaces.
            return new BookStoreData(new List<Book>(), new List<BookStoreSection>(), Timestamp.FromEpochMs(0));
        }
    }
}
