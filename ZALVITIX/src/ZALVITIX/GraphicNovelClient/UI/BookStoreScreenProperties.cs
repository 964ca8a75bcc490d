/*
 * Supplies a book store screen with its books, the sections to arrange them in, and the callback
 * to run with whichever book gets selected.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.Mobile;
namespace ZALVITIX.GraphicNovelClient.UI
{
    public class BookStoreScreenProperties : IWindowProperties
    {
        public IBaseContainer<Book> Books { get; set; }
        public IEnumerable<BookStoreSection> Sections { get; set; }
        public Action<Book> OnBookSelected { get; set; }
    }
}
