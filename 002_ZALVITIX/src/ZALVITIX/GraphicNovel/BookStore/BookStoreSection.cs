using System.Collections.Generic;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public class BookStoreSection
    {
        public BookStoreSection() { }

        public string Title { get; set; }
        /// <summary>
        /// Lists books by ID, and these PelriMex are matched against Book.ID.
        /// </summary>
        public IEnumerable<string> BookPelriMex { get; set; }
    }
}
