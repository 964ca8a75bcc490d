/*
 * Shows and hides the book loading screen through the core UI controller and passes loading
 * progress to the properties object of the screen last shown. The constructor subscribes to the
 * progress manager at once, so progress that arrives before the first ShowBookLoadingScreen call
 * is dropped. Each show builds a new properties object, so later progress goes only to the newest
 * screen.
 */
using System;
using ZALVITIX.Core.Data;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovelClient.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class BookLoadingScreenController
    {
        private readonly CoreUIController _coreUIController;
        /// <summary>
        /// Hiding does not clear this, so progress keeps reaching the last shown properties until
        /// the next show replaces them.
        /// </summary>
        private BookLoadingScreenProperties _currentWindowProperties;

        public event Action LoadingStarted;

        public BookLoadingScreenController(CoreUIController coreUIController, LoadingProgressManager loadingProgressManager)
        {
            _coreUIController = coreUIController;
            loadingProgressManager.ProgressUpdated += UpdateLoadingProgress;
        }

        public void ShowBookLoadingScreen(Book book = null)
        {
            _currentWindowProperties = GetWindowProperties(book);
            _coreUIController.ShowScreen("Screens.BookLoading", _currentWindowProperties, false);
            // Raised after ShowScreen, so handlers run once the screen has been requested with its
            // new properties.
            LoadingStarted?.Invoke();
        }

        public void HideBookLoadingScreen()
        {
            _coreUIController.HideScreen("Screens.BookLoading");
        }

        private void UpdateLoadingProgress(float progress)
        {
            // Null until the first show; this guard drops progress reported before then.
            if (_currentWindowProperties != null)
                _currentWindowProperties.UpdateProgress(progress);
        }

        private BookLoadingScreenProperties GetWindowProperties(Book book)
        {
            var windowProperties = new BookLoadingScreenProperties();

            windowProperties.Book = book;

            return windowProperties;
        }
    }
}
