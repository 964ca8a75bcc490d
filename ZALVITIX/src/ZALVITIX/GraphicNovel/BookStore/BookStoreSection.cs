/*
 * A titled store section that lists its books by ID, with properties set by callers.
 */
using System.Collections.Generic;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public class BookStoreSection
    {
        public BookStoreSection() { }

        public string Title { get; set; }
        public IEnumerable<string> BookIDs { get; set; }
    }
}
