/*
 * Configures a chapter selection popup for one book and the cost to start a chapter. Each of the
 * four Action<Chapter> callbacks receives the chapter concerned, the pin callback gets the book
 * plus a bool, and the overlay callback takes no arguments.
 */
using System;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ChapterSelectionPopupProperties : IWindowProperties
    {
        public Book Book { get; set; }
        public int StartChapterCost { get; set; }
        public Action<Chapter> OnStartChapterRequested { get; set; }
        public Action<Chapter> OnResumeChapterRequested { get; set; }
        public Action<Chapter> OnRestartBookRequested { get; set; }
        public Action<Chapter> OnRestartRequested { get; set; }
        public Action<Book, bool> OnPinBookRequested { get; set; }
        public Action OnClickOverlayButton { get; set; }
    }
}
