/*
 * Carries the book being loaded and a label for the loading screen, and passes progress values on
 * to whatever has subscribed to ProgressUpdated.
 */
using System;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.Mobile;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class BookLoadingScreenProperties : IWindowProperties
    {
        public Book Book { get; set; }

        public string LoadingLabel = "Loading Chapter ...";

        public event Action<float> ProgressUpdated;

        public void UpdateProgress(float progress)
        {
            // Invoking an event with no subscribers would throw, so progress reported while nobody
            // listens is simply dropped.
            if (ProgressUpdated != null)
            {
                ProgressUpdated(progress);
            }
        }
    }
}
