/*
 * Runs the book store. It keeps the merged list of books and sections and shows or updates the
 * store screen and its chapter-selection, restart and confirmation popups through
 * CoreUIController. It turns the user's choices into StartChapterRequested or
 * RestartChapterRequested events. Books come from BookStoreDataSource plus per-portal gamebook
 * lists that RefreshGamebookSections fetches, and BookSaveStateController then restores their
 * progress. Paid chapters go through DataController before they start, and both starting and
 * restarting close the store before the event is raised. Book progress events are forwarded to the
 * save-state controller, and server-side save updates are applied back to the matching book.
 */
namespace ZALVITIX.GraphicNovelClient.Control {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using ZALVITIX.Core;
    using ZALVITIX.Core.Data;
    using ZALVITIX.Core.Episodes;
    using ZALVITIX.Core.UI;
    using ZALVITIX.Core.Utils;
    using ZALVITIX.GraphicNovel.BookStore;
    using ZALVITIX.GraphicNovel.SaveState;
    using ZALVITIX.GraphicNovelClient.Data;
    using ZALVITIX.GraphicNovelClient.UI;
    using ZALVITIX.Mobile;
    using RSG;
    using ZALVITIX.GraphicNovel.Audio;
    using PELRIMEX.Adapter;
    using UnityEngine;

    public class BookStoreController {
        /// <summary>
        /// Texts for the two confirmation dialogs built by
        /// ShowRestartBookConfirmationPopupWithSound and
        /// ShowRestartChapterConfirmationPopupWithSound.
        /// </summary>
        private const string
            _confirmRestartBookHeadlineText = "Restart book",
            _confirmRestartBookDialogText = "If you restart this book, your progress will be reset to the beginning of Chapter 1. \n\n " +
                "All premium purchases are saved.",
            _confirmRestartBookButtonText = "Ok",
            _cancelRestartBookButtonText = "Cancel",
            _confirmRestartChapterHeadlineText = "Restart chapter",
            _confirmRestartChapterDialogText = "If you restart the chapter, your progress will be reset to the beginning of this chapter. " +
                "\n\n All premium purchases are saved.",
            _confirmRestartChapterButtonText = "Ok",
            _cancelRestartChapterButtonText = "Cancel";

        /// <summary>
        /// Each event starts with an empty delegate, so the On... raisers can invoke it without a
        /// null check and without throwing when nobody has subscribed.
        /// </summary>
        public event Action BookStoreOpening = delegate {
        };

        public event Action<StartChapterArgs> StartChapterRequested = delegate {
        };

        public event Action<StartChapterArgs> RestartChapterRequested = delegate {
        };

        /// <summary>
        /// Raised with the book's format string when ShowChapterSelectPopup finds the format
        /// incompatible, instead of showing the popup.
        /// </summary>
        public event Action<string> EpisodeFormatVersionWasInvalid = delegate {
        };

        public bool IsBookStoreOpen {
            get {
                return _isBookStoreOpen;
            }
        }

        /// <summary>
        /// Set by OnBookSelected and cleared by CloseBookStore. SetBooks swaps in the reloaded
        /// instance with the same ID, so the reference comparison in the server-update handler
        /// keeps matching.
        /// </summary>
        public Book CurrentDetailBook { get; private set; }

        private readonly BookStoreDataSource _bookStoreDataSource;
        private readonly CoreUIController _coreUIController;
        private readonly DataController _dataController;
        private readonly BookSaveStateController _bookSaveStateController;
        private readonly IAudioSFXPlayer _sfxPlayer;
        private readonly GamebookSources _gamebookSources;

        /// <summary>
        /// Merged store and gamebook data, rebuilt in place by SetBooks and SetSections and handed
        /// to the store screen.
        /// </summary>
        private IBaseContainer<Book> _books;
        private List<BookStoreSection> _sections;
        private bool _isBookStoreOpen;

        public BookStoreController(
            GamebookSources gamebookSources,
            BookStoreDataSource bookStoreDataSource,
            CoreUIController coreUIController,
            DataController dataController,
            BookSaveStateController bookSaveStateController,
            IAudioSFXPlayer sfxPlayer) {

            this._bookStoreDataSource = bookStoreDataSource;
            this._coreUIController = coreUIController;
            this._dataController = dataController;
            this._bookSaveStateController = bookSaveStateController;
            this._sfxPlayer = sfxPlayer;

            this._gamebookSources = gamebookSources;

            this._books = new BaseContainer<Book>();
            this._sections = new List<BookStoreSection>();

            this._gamebookBooks = new BaseContainer<Book>();
            this._gamebookSections = new List<BookStoreSection>();

            // From here on, each server-side save-state update for a book is applied to the loaded
            // book by the handler at the end of the class.
            this._bookSaveStateController.BookSaveStateUpdatedFromServer += this.BookSaveStateController_BookSaveStateUpdatedFromServer;
        }

        /// <summary>
        /// Only sets the open flag and raises BookStoreOpening; showing the screen is left to the
        /// event's subscribers.
        /// </summary>
        public void OpenBookStore(string detailBookID = null) {
            this._isBookStoreOpen = true;
            this.OnBookStoreOpening();
        }

        /// <summary>
        /// Clears the flag first, so that UpdateBookStoreUI no longer touches the screen. It then
        /// hides all three popups and the screen and drops the detail book.
        /// </summary>
        public void CloseBookStore() {
            this._isBookStoreOpen = false;
            this.HideBookStorePopups();
            this.HideBookStoreScreen();

            this.CurrentDetailBook = null;
        }

        public void StartDefaultBook() {
            // RefreshBooks returns a promise that is already rejected, so control reaches the
            // Catch handler, which logs and falls back to opening the store. An exception thrown
            // by GetDefaultBook inside Then would land in the same handler.
            this.RefreshBooks()
                .Then(() => {
                    this.StartBook(this.GetDefaultBook());
                })
                .Catch(ex => {
                    UnityEngine.Debug.Log("Caught error while attempting to start default book: " + ex);
                    this.OpenBookStore();
                });
        }

        public void ResumeBook(string bookID) {
            this.RefreshBooks()
                .Then(() => {
                    // Calls the private Book overload; an empty or unknown ID falls back to the
                    // default book.
                    this.ResumeBook(this.GetBookOrDefault(bookID));
                })
                .Catch(ex => {
                    UnityEngine.Debug.LogWarningFormat("Caught error while attempting to resume book {0} : {1}", bookID, ex);
                    this.OpenBookStore();
                });
        }

        /// <summary>
        /// Rebuilds the gamebook books and sections from every portal in GamebookSources, merges
        /// them into the store data, restores saved progress and, when a portal added books,
        /// redraws the store for the given book.
        /// </summary>
        private void RefreshGamebookSections(Book book) {
            this._gamebookBooks.Clear();
            this._gamebookSections.Clear();

            // Each portal starts its own promise chain and the chains are not joined. Sections are
            // therefore appended in completion order, and each chain reloads store data and save
            // states separately.
            foreach (var portal in this._gamebookSources.SourceMap) {
                // A fresh local for each iteration, captured only by this portal's closures.
                bool shouldUpdateUI = false;
                portal.Value.Episode.ListAllAvailableEpisodesAsync()
                    .Then(metadata => {
                        // The episode metadata is not used; the book list is fetched only after
                        // the episode listing resolves.
                        return this._gamebookSources.SourceMap[portal.Key].Book.ListAllAvailableBooks();
                    })
                    .Then(books => {
                        return this.TryHandleGamebookEpisodeList(portal.Key, books);
                    })
                    .Then(dataWasUpdated => {
                        // When this portal added books, store data is reloaded so that SetBooks
                        // and SetSections merge the new gamebook lists.
                        this.UpdateBookStoreDataIfNecessary(dataWasUpdated);
                        shouldUpdateUI = dataWasUpdated;
                    })
                    .Then(() => {
                        return this.RefreshBookSaveStatesAsync();
                    }).Then(() => {
                        // Save states are restored even when nothing changed, but the UI is
                        // updated only when this portal added books.
                        this.RestoreBooksFromSaveStates();
                        if (shouldUpdateUI) {
                            this.UpdateBookStoreUI(book);
                        }
                    });
            }
        }

        /// <summary>
        /// Returns a promise that is already resolved. For example, a portal with three books
        /// yields a section titled "Gamebook: " plus the portal's section name with three IDs and
        /// resolves true. An empty list only logs and resolves false, leaving both gamebook lists
        /// unchanged.
        /// </summary>
        private IPromise<bool> TryHandleGamebookEpisodeList(GamebookSources.Portal portal, IEnumerable<Book> bookList) {
            var voidPromise = new Promise<bool>();
            if (bookList.Count() <= 0) {
                UnityEngine.Debug.LogWarningFormat("{0}: Source does not have episodes for portal {1} url: {2}",
                    this.GetType().Name, portal.SectionName, portal.Url);
                voidPromise.Resolve(false);
                return voidPromise;
            }
            var section = new BookStoreSection();
            section.Title = "Gamebook: " + portal.SectionName;
            // Select is lazy, so the IDs are read from bookList again each time BookIDs is
            // enumerated.
            section.BookIDs = bookList.Select((book) => book.ID);
            this._gamebookBooks.AddRange(bookList);
            this._gamebookSections.Add(section);
            UnityEngine.Debug.LogFormat("{0}: UPDATING STORE WITH SECTION {1}",
                this.GetType().Name, section.Title);
            voidPromise.Resolve(true);
            return voidPromise;
        }

        private IPromise RefreshBooks() {
            return Promise.Rejected(new Exception("Don't need to refresh books from gamesparks."));
        }

        /// <summary>
        /// Works synchronously and returns a promise that is already resolved in both cases.
        /// </summary>
        private IPromise UpdateBookStoreDataIfNecessary(bool isNecessary) {
            if (isNecessary) {
                this.UpdateBookStoreData(this._bookStoreDataSource.GetBookStoreData());
            }
            return Promise.Resolved();
        }

        private void UpdateBookStoreData(BookStoreData bookStoreData) {
            this.SetBooks(bookStoreData.Books);
            this.SetSections(bookStoreData.Sections);
        }

        /// <summary>
        /// A null book only logs. FirstOrDefault(_ =&gt; true) yields the first chapter, or null
        /// for a book without chapters, which logs an error.
        /// </summary>
        private void StartBook(Book book) {
            if (book == null) {
                UnityEngine.Debug.Log("Unable to start book since it is null");
                return;
            }

            var firstChapter = book.Chapters.FirstOrDefault(_ => true);

            if (firstChapter != null) {
                this.TryStartChapter(firstChapter);
            } else {
                UnityEngine.Debug.LogError(string.Format("{0} cannot find first chapter ", book));
            }
        }

        /// <summary>
        /// Chapter numbers are treated as 1-based, so a CurrentChapterNumber of 3 reads index 2. A
        /// value of 0 or one above the chapter count makes the List indexer throw
        /// ArgumentOutOfRangeException, and the null check below covers only null entries.
        /// </summary>
        private void ResumeBook(Book book) {
            var chapterList = new List<Chapter>(book.Chapters);

            var chapter = chapterList[book.CurrentChapterNumber - 1];

            if (chapter != null) {
                this.TryStartChapter(chapter);
            } else {
                UnityEngine.Debug.LogError(string.Format("{0} cannot find chapter number {1}", book, book.CurrentChapterNumber));
            }
        }

        /// <summary>
        /// Popups are hidden first. Progress is then reset both in memory and in the save state,
        /// and the book starts again from its first chapter, which closes the store.
        /// </summary>
        private void RestartBook(Book book) {
            this.HideBookStorePopups();

            this.ResetBook(book);
            this.StartBook(book);
        }

        /// <summary>
        /// The ?? fallback can throw, because GetDefaultBook throws when no default book exists.
        /// </summary>
        private Book GetBookOrDefault(string bookID) {
            return this.GetBook(bookID) ?? this.GetDefaultBook();
        }

        /// <summary>
        /// Returns null without logging for a null or empty ID; an ID that is not in the container
        /// logs a warning and returns null.
        /// </summary>
        private Book GetBook(string bookID) {
            if (string.IsNullOrEmpty(bookID)) {
                return null;
            }

            if (this._books != null && this._books.Contains(bookID)) {
                return this._books.Get(bookID);
            } else {
                UnityEngine.Debug.LogWarning("There is no book with ID: " + bookID);
                return null;
            }
        }

        /// <summary>
        /// Takes the first book flagged IsDefault in container order. It throws when there is none
        /// or _books is null, which is why its callers run it inside a promise with a Catch
        /// handler.
        /// </summary>
        private Book GetDefaultBook() {
            Book defaultBook = (this._books != null)
                ? this._books.FirstOrDefault(b => b.IsDefault)
                : null;

            if (defaultBook == null) {
                UnityEngine.Debug.LogError("There is no default book set.");
                throw new Exception(DebugUtils.MethodName + ": Default book is null");
            }

            return defaultBook;
        }

        /// <summary>
        /// Filled by TryHandleGamebookEpisodeList and always appended after the data-source books
        /// and sections when the store data is set.
        /// </summary>
        private IBaseContainer<Book> _gamebookBooks;
        private List<BookStoreSection> _gamebookSections;

        /// <summary>
        /// Clears the container and adds the data-source books, then the gamebook books. The return
        /// value is only the books passed in, not the merged set. Progress handlers are subscribed
        /// on every book each time this runs.
        /// </summary>
        private IEnumerable<Book> SetBooks(IEnumerable<Book> books) {
            this._books.Clear();
            this._books.AddRange(books);
            this._books.AddRange(this._gamebookBooks);
            foreach (Book book in this._books) {
                book.ChapterProgressUpdated += this.Book_ChapterProgressUpdated;
                book.NonChapterBookStateUpdated += this.Book_NonChapterBookStateUpdated;

                // Points the detail book at the reloaded instance with the same ID, so later
                // reference comparisons still match.
                if (this.CurrentDetailBook != null && book.ID == this.CurrentDetailBook.ID) {
                    this.CurrentDetailBook = book;
                }
            }
            return books;
        }

        /// <summary>
        /// Gamebook sections always follow the data-source sections.
        /// </summary>
        private void SetSections(IEnumerable<BookStoreSection> sections) {
            this._sections.Clear();
            this._sections.AddRange(sections);
            this._sections.AddRange(this._gamebookSections);
        }

        /// <summary>
        /// Free or already purchased chapters start at once. A chapter with RequiresPurchase true
        /// and IsPurchased false goes through DataController, which calls back onSuccess to start
        /// it; onFail only logs, and the store stays open.
        /// </summary>
        private void TryStartChapter(Chapter chapter) {
            if (chapter.RequiresPurchase && !chapter.IsPurchased) {
                this._dataController.TryStartChapter(chapter,
                    onSuccess: () => {
                        this.StartChapter(chapter);
                    },
                    onFail: () => {
                        UnityEngine.Debug.LogError(string.Format("{0} unable to start chapter {1}", this.GetType(), chapter.ID));
                    });
            } else {
                this.StartChapter(chapter);
            }
        }

        /// <summary>
        /// Closing first means that handlers of StartChapterRequested run with IsBookStoreOpen
        /// false, all store popups hidden and CurrentDetailBook null.
        /// </summary>
        private void StartChapter(Chapter chapter) {
            // Order is important.
            this.CloseBookStore();
            this.OnStartChapterRequest(chapter);
        }

        /// <summary>
        /// Unlike a start, a restart always goes through DataController, whatever the chapter's
        /// purchase flags are; a failure only logs.
        /// </summary>
        private void TryRestartChapter(Chapter chapter) {
            this._dataController.TryRestartChapter(chapter,
                onSuccess: () => {
                    this.RestartChapter(chapter);
                },
                onFail: () => {
                    UnityEngine.Debug.LogError(string.Format("{0} unable to restart chapter {1}", this.GetType(), chapter.ID));
                });
        }

        /// <summary>
        /// The reset runs before the store closes and before the event arguments are built, so
        /// GetMarkerValuesForStartingChapter is called on the reset chapter.
        /// </summary>
        private void RestartChapter(Chapter chapter) {
            // Order is important.
            this.ResetChapter(chapter);
            this.CloseBookStore();
            this.OnRestartChapterRequest(chapter);
        }

        /// <summary>
        /// Resets both the in-memory progress and the saved progress for the book's ID.
        /// </summary>
        private void ResetBook(Book book) {
            book.ResetProgress();
            this._bookSaveStateController.ResetSavedProgressForBook(book.ID);
        }

        /// <summary>
        /// Touches only the chapter's episode progress; the save state is not reset here.
        /// </summary>
        private void ResetChapter(Chapter chapter) {
            chapter.ResetEpisodeProgress();
        }

        /// <summary>
        /// Entry point for starting a chapter from outside the store list. It subscribes the book's
        /// progress handlers and calls StartChapter directly, without the purchase check of
        /// TryStartChapter. StartChapter then closes the store, which clears CurrentDetailBook
        /// again.
        /// </summary>
        public void PELRIMEXStartChapter(Chapter chapter) {
            Book book = chapter.Book;
            book.ChapterProgressUpdated += this.Book_ChapterProgressUpdated;
            book.NonChapterBookStateUpdated += this.Book_NonChapterBookStateUpdated;

            if (this.CurrentDetailBook != null && book.ID == this.CurrentDetailBook.ID) {
                this.CurrentDetailBook = book;
            }

            this.StartChapter(chapter);
        }

        /// <summary>
        /// The screen is shown first; the chapter-selection popup appears only when a book is
        /// given.
        /// </summary>
        private void ShowBookStoreUI(Book book = null) {
            this.ShowBookStoreScreen();
            if (book != null) {
                this.ShowChapterSelectPopupWithSound(book);
            }
        }

        private void UpdateBookStoreUI(Book book = null) {
            // Only update UI if it is currently or about to become visible. Otherwise handling 
            // both the composed and decomposed UIControllerTasks can cause odd UI behavior.
            if (this._isBookStoreOpen) {
                this._coreUIController.UpdateScreen("Screens.BookStore", this.GetBookStoreScreenProperties());
                // A null book means no detail view, so any open chapter-selection popup is hidden
                // instead of updated.
                if (book != null) {
                    this._coreUIController.UpdatePopup("Popups.ChapterSelection", this.GetChapterSelectionPopupProperties(book));
                } else {
                    this._coreUIController.HidePopup("Popups.ChapterSelection");
                }
            }
        }

        private void HideBookStorePopups() {
            this.HideBookStoreRestartPopup();
            this.HideConfirmationDialogPopup();
            this.HideChapterSelectPopup();
        }

        /// <summary>
        /// The popup opens only for a compatible episode format; otherwise the error is logged and
        /// subscribers are told through EpisodeFormatVersionWasInvalid.
        /// </summary>
        private void ShowChapterSelectPopup(Book book) {
            if (EpisodeVersions.IsVersionCompatible(book.EpisodeFormatVersion)) {
                this._coreUIController.ShowPopup("Popups.ChapterSelection", this.GetChapterSelectionPopupProperties(book));
            } else {
                UnityEngine.Debug.LogErrorFormat("{0}: Invalid episode format version {1} for book {2}. Current episode format version is {3}",
                    this.GetType().Name, book.EpisodeFormatVersion, book.ID, "2.2");
                this.EpisodeFormatVersionWasInvalid(book.EpisodeFormatVersion);
            }
        }

        /// <summary>
        /// The restart sound is played inside ShowRestartBookOrChapterPopup itself.
        /// </summary>
        private void ShowBookStoreRestartConfirmationPopupWithSound(Chapter chapter) {
            this.ShowRestartBookOrChapterPopup(chapter);
        }

        /// <summary>
        /// Both costs are read from DataController when the popup opens. Each restart button leads
        /// to its own confirmation dialog, and the overlay closes this popup with the negative
        /// sound.
        /// </summary>
        private void ShowRestartBookOrChapterPopup(Chapter chapter) {
            var props = new BookStoreRestartPopupProperties {
                Book = chapter.Book,
                BookRestartCost = this._dataController.GetRestartBookCost(),
                Chapter = chapter,
                ChapterRestartCost = this._dataController.GetRestartChapterCost(),
                OnClickRestartBookButton = () => {
                    this.ShowRestartBookConfirmationPopupWithSound(chapter);
                },
                OnClickRestartChapterButton = () => {
                    this.ShowRestartChapterConfirmationPopupWithSound(chapter);
                },
                OnClickOverlayButton = () => {
                    this.HideOverlayWithSound("Popups.BookStoreRestart");
                },
            };

            this._sfxPlayer.Play(AudioConstants.UISounds.Button.Restart);
            this._coreUIController.ShowPopup("Popups.BookStoreRestart", props);
        }

        /// <summary>
        /// Confirm restarts the whole book of the chapter; Cancel only hides the dialog, which can
        /// also be dismissed.
        /// </summary>
        private void ShowRestartBookConfirmationPopupWithSound(Chapter chapter) {
            var props = new ConfirmationDialogPopupProperties {
                HeadlineText = _confirmRestartBookHeadlineText,
                DialogText = _confirmRestartBookDialogText,
                ConfirmButtonText = _confirmRestartBookButtonText,
                CancelButtonText = _cancelRestartBookButtonText,
                OnClickConfirmButton = () => {
                    this.RestartBookWithSound(chapter.Book);
                },
                OnClickCancelButton = this.HideConfirmationDialogWithSound,
                CanBeDismissed = true,
            };
            this.ShowConfirmationDialogWithSound(props);
        }

        /// <summary>
        /// Confirm goes through TryRestartChapterWithSound and thus through DataController; Cancel
        /// only hides the dialog.
        /// </summary>
        private void ShowRestartChapterConfirmationPopupWithSound(Chapter chapter) {
            var props = new ConfirmationDialogPopupProperties {
                HeadlineText = _confirmRestartChapterHeadlineText,
                DialogText = _confirmRestartChapterDialogText,
                ConfirmButtonText = _confirmRestartChapterButtonText,
                CancelButtonText = _cancelRestartChapterButtonText,
                OnClickConfirmButton = () => {
                    this.TryRestartChapterWithSound(chapter);
                },
                OnClickCancelButton = this.HideConfirmationDialogWithSound,
                CanBeDismissed = true,
            };
            this.ShowConfirmationDialogWithSound(props);
        }

        /// <summary>
        /// Showing goes through the platform interface, while hiding in HideBookStoreScreen goes
        /// through CoreUIController.
        /// </summary>
        private void ShowBookStoreScreen() {
            PlatformInterfaceProvider.Interface.ShowPlatform(false);
        }

        private void HideBookStoreScreen() {
            this._coreUIController.HideScreen("Screens.BookStore");
        }

        private void HideChapterSelectPopup() {
            this._coreUIController.HidePopup("Popups.ChapterSelection");
        }

        private void HideConfirmationDialogPopup() {
            this._coreUIController.HidePopup("Popups.ConfirmationDialog");
        }

        private void HideBookStoreRestartPopup() {
            this._coreUIController.HidePopup("Popups.BookStoreRestart");
        }

        /// <summary>
        /// Properties may be null, in which case the dialog is shown with none.
        /// </summary>
        private void ShowConfirmationDialogWithSound(IWindowProperties withProperties = null) {
            this._sfxPlayer.Play(AudioConstants.UISounds.Show.Popup);
            this._coreUIController.ShowPopup("Popups.ConfirmationDialog", withProperties);
        }

        private void HideConfirmationDialogWithSound() {
            this._sfxPlayer.Play(AudioConstants.UISounds.Button.PressNegative);
            this.HideConfirmationDialogPopup();
        }

        private void HideOverlayWithSound(string windowID) {
            this._sfxPlayer.Play(AudioConstants.UISounds.Button.PressNegative);
            this._coreUIController.HidePopup(windowID);
        }

        /// <summary>
        /// Only the sound depends on keys. A book on chapter 3 with a restart cost of 2 and 5 keys
        /// plays ConfirmKeyChoice, while chapter 1, a cost of 0 or only 1 key plays Confirm. The
        /// restart runs in every case.
        /// </summary>
        private void RestartBookWithSound(Book book) {
            this._sfxPlayer.Play(
                (book.CurrentChapterNumber > 1 && this._dataController.GetRestartBookCost() > 0 && this._dataController.Keys >= this._dataController.GetRestartBookCost())
                    ? AudioConstants.UISounds.Button.ConfirmKeyChoice : AudioConstants.UISounds.Button.Confirm);
            this.RestartBook(book);
        }

        /// <summary>
        /// Uses the same rule as RestartBookWithSound, but with the chapter's own number and the
        /// chapter restart cost; the sound plays before DataController decides.
        /// </summary>
        private void TryRestartChapterWithSound(Chapter chapter) {
            this._sfxPlayer.Play(
                chapter.Number > 1 && this._dataController.GetRestartChapterCost() > 0 && this._dataController.Keys >= this._dataController.GetRestartChapterCost()
                    ? AudioConstants.UISounds.Button.ConfirmKeyChoice : AudioConstants.UISounds.Button.Confirm);
            this.TryRestartChapter(chapter);
        }

        private void ShowChapterSelectPopupWithSound(Book book) {
            this._sfxPlayer.Play(AudioConstants.UISounds.Show.Popup);
            this.ShowChapterSelectPopup(book);
        }

        /// <summary>
        /// Uses the same sound rule with the start cost, played before TryStartChapter applies the
        /// purchase check.
        /// </summary>
        private void TryStartChapterWithSound(Chapter chapter) {
            this._sfxPlayer.Play(
                (chapter.Number > 1 && this._dataController.GetStartChapterCost() > 0 && this._dataController.Keys >= this._dataController.GetStartChapterCost())
                    ? AudioConstants.UISounds.Button.ConfirmKeyChoice : AudioConstants.UISounds.Button.Confirm);
            this.TryStartChapter(chapter);
        }

        private BookStoreScreenProperties GetBookStoreScreenProperties() {
            var props = new BookStoreScreenProperties {
                Books = this._books,
                Sections = this._sections,
                OnBookSelected = this.OnBookSelected,
            };

            return props;
        }

        /// <summary>
        /// Start and resume both map to TryStartChapterWithSound, and the overlay closes the popup
        /// with the negative sound.
        /// </summary>
        private ChapterSelectionPopupProperties GetChapterSelectionPopupProperties(Book book) {
            var props = new ChapterSelectionPopupProperties {
                Book = book,
                StartChapterCost = this._dataController.GetStartChapterCost(),
                OnStartChapterRequested = this.OnStartChapterRequested,
                OnResumeChapterRequested = this.OnResumeChapterRequested,
                OnRestartBookRequested = this.OnRestartBookRequested,
                OnRestartRequested = this.OnRestartRequested,
                OnPinBookRequested = this.OnPinBookRequested,
                OnClickOverlayButton = () => {
                    this.HideOverlayWithSound("Popups.ChapterSelection");
                },
            };

            return props;
        }

        /// <summary>
        /// The detail book is recorded before the popup opens, so a server update for this book
        /// redraws it.
        /// </summary>
        private void OnBookSelected(Book book) {
            this.CurrentDetailBook = book;
            this.ShowChapterSelectPopupWithSound(book);
        }

        private void OnStartChapterRequested(Chapter chapter) {
            this.TryStartChapterWithSound(chapter);
        }

        private void OnResumeChapterRequested(Chapter chapter) {
            // Resume uses the same path as start; which chapter to resume is chosen by the popup.
            this.TryStartChapterWithSound(chapter);
        }

        /// <summary>
        /// Opens the choice between book and chapter restart, while OnRestartBookRequested goes
        /// straight to the book confirmation.
        /// </summary>
        private void OnRestartRequested(Chapter chapter) {
            this.ShowBookStoreRestartConfirmationPopupWithSound(chapter);
        }

        private void OnRestartBookRequested(Chapter chapter) {
            this.ShowRestartBookConfirmationPopupWithSound(chapter);
        }

        /// <summary>
        /// Redraws the store screen directly, without the open-store check of UpdateBookStoreUI.
        /// </summary>
        private void OnPinBookRequested(Book book, bool isPinned) {
            book.IsPinned = isPinned;

            if (isPinned) {
                this._sfxPlayer.Play(AudioConstants.UISounds.Button.PinChapter);
            } else {
                this._sfxPlayer.Play(AudioConstants.UISounds.Button.PressNegative);
            }
            this._coreUIController.UpdateScreen("Screens.BookStore", this.GetBookStoreScreenProperties());
        }

        /// <summary>
        /// Discards the count of remote save states and turns the typed promise into an untyped one
        /// for the chain in RefreshGamebookSections.
        /// </summary>
        private IPromise RefreshBookSaveStatesAsync() {
            return this._bookSaveStateController.RefreshBookSaveStatesAsync()
                .Then((nRemoteSaveStates) => {
                    return Promise.Resolved();
                });
        }

        /// <summary>
        /// Books without a save state keep their current in-memory progress.
        /// </summary>
        private void RestoreBooksFromSaveStates() {
            foreach (Book book in this._books) {
                if (this._bookSaveStateController.HasSaveStateForBook(book.ID)) {
                    BookSaveState bookSaveState = this._bookSaveStateController.GetSaveStateDetailForBook(book.ID);
                    book.RestoreFromSaveState(bookSaveState);
                }
            }
        }

        private void OnBookStoreOpening() {
            this.BookStoreOpening();
        }

        /// <summary>
        /// The event arguments carry the marker values the save-state controller returns for this
        /// chapter.
        /// </summary>
        private void OnStartChapterRequest(Chapter chapter) {
            this.StartChapterRequested(new StartChapterArgs {
                Chapter = chapter,
                Markers = this._bookSaveStateController.GetMarkerValuesForStartingChapter(chapter)
            });
        }

        private void OnRestartChapterRequest(Chapter chapter) {
            this.RestartChapterRequested(new StartChapterArgs {
                Chapter = chapter,
                Markers = this._bookSaveStateController.GetMarkerValuesForStartingChapter(chapter)
            });
        }

        /// <summary>
        /// The as cast passes null when the chapter's state is not a ChapterSaveState.
        /// </summary>
        private void Book_ChapterProgressUpdated(Book book, Chapter chapter) {
            this._bookSaveStateController.SaveCurrentChapterState(chapter.GetSaveState() as ChapterSaveState, chapter.ID, book.ID);
        }

        private void Book_NonChapterBookStateUpdated(Book book) {
            this._bookSaveStateController.SaveNonChapterBookState(book.GetSaveState() as BookSaveState, book.ID);
        }

        /// <summary>
        /// Unknown IDs are ignored after GetBook logs a warning. The screen and chapter popup are
        /// shown again only when the updated book is the very instance held as CurrentDetailBook.
        /// </summary>
        private void BookSaveStateController_BookSaveStateUpdatedFromServer(string bookID) {
            Book book = this.GetBook(bookID);
            if (book != null) {
                BookSaveState bookSaveState = this._bookSaveStateController.GetSaveStateDetailForBook(bookID);
                book.RestoreFromSaveState(bookSaveState);
                if (book == this.CurrentDetailBook) {
                    this.ShowBookStoreUI(this.CurrentDetailBook);
                }
            }
        }
    }
}
