/*
 * Describes the end-of-chapter popup: the finished chapter, what restarting it costs, and separate
 * callbacks for the restart, continue and quit buttons.
 */
using System;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.Mobile;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ChapterEndPopupProperties : IWindowProperties
    {
        public Chapter Chapter { get; set; }
        public int ChapterRestartCost { get; set; }
        public Action OnClickRestartButton { get; set; }
        public Action OnClickContinueButton { get; set; }
        public Action OnClickQuitButton { get; set; }
    }
}
