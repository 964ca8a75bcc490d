/*
 * Carries a book and one of its chapters with the cost of restarting each, plus callbacks for the
 * book-restart button, the chapter-restart button and the overlay.
 */
using System;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.Mobile;
namespace ZALVITIX.GraphicNovelClient.UI
{
    public class BookStoreRestartPopupProperties : IWindowProperties
    {
        public Book Book { get; set; }
        public int BookRestartCost { get; set; }
        public Chapter Chapter { get; set; }
        public int ChapterRestartCost { get; set; }
        public Action OnClickRestartBookButton { get; set; }
        public Action OnClickRestartChapterButton { get; set; }
        public Action OnClickOverlayButton { get; set; }
    }
}
