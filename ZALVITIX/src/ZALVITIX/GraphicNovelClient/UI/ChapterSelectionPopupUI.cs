/*
 * Shows a book's chapters as a horizontally snapping row of cards inside an overlay window and
 * turns card clicks into the callbacks held in the window properties. On each properties update it
 * rebinds the page-change and current-chapter listeners, destroys the previous cards, builds one
 * card per chapter, and scrolls to the book's focused chapter. The focused index is cached and
 * shared by the page label, the current-chapter button and the scroll target. Card events are
 * subscribed when each card is built and unsubscribed before the card is removed.
 */
using System.Collections.Generic;
using DG.Tweening;
using ZALVITIX.Mobile;
using ZALVITIX.GraphicNovel.BookStore;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Book = ZALVITIX.GraphicNovel.BookStore.Book;
using Chapter = ZALVITIX.GraphicNovel.BookStore.Chapter;
using UnityEngine.UI.Extensions;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ChapterSelectionPopupUI : OverlayWindowBase<ChapterSelectionPopupProperties>
    {
        public override string WindowID => "Popups.ChapterSelection";
        public override bool CanUserDismiss => true;


        [SerializeField]
        CanvasGroup _canvasGroup;

        [SerializeField]
        TMP_Text _bookTitleLabel;


        [SerializeField]
        [Header("Prefabs")]
        BookChapterUI _prefabBookChapterUI;


        [SerializeField]
        RectTransform _bookChapterContainer;


        [SerializeField]
        [Header("UI Extensions")]
        HorizontalScrollSnap _horizontalScrollSnap;


        [SerializeField]
        [Header("Chapter")]
        TMP_Text _chapterNumberLabel;

        [SerializeField]
        Button _gotoCurrentChapterButton;

        [SerializeField]
        TMP_Text _gotoCurrentChapterButtonLabel;

        [SerializeField]
        Button _overlayButton;

        /// <summary>
        /// Index of the book's focused chapter, refreshed on every content build; the go-to button
        /// is disabled while that page is shown.
        /// </summary>
        int _currentUnlockedChapterIndex;
        
        
        
        /// <summary>
        /// Created on the first reset; it holds the cards so their events can be unsubscribed and
        /// the cards removed on the next rebuild.
        /// </summary>
        List<BookChapterUI> _bookChapterUIs;

        /// <summary>
        /// RemoveAllListeners before each AddListener keeps repeated property updates from stacking
        /// duplicate handlers.
        /// </summary>
        protected override void OnPropertiesUpdated()
        {
            _horizontalScrollSnap.OnSelectionPageChangedEvent.RemoveAllListeners();
            _horizontalScrollSnap.OnSelectionPageChangedEvent.AddListener(UpdateCurrentChapterDisplay);

            _gotoCurrentChapterButton.onClick.RemoveAllListeners();
            _gotoCurrentChapterButton.onClick.AddListener(OnClickScrollToCurrentChapter);

            CreateChapterSelectionContent(WindowProperties.Book, WindowProperties.StartChapterCost);
            
        }

        /// <summary>
        /// Start runs once per component, so the overlay listener is added only once, unlike the
        /// listeners rebound on each properties update.
        /// </summary>
        void Start()
        {
            _gotoCurrentChapterButtonLabel.text = "Current Chapter";
            _overlayButton.onClick.AddListener(OnClickOverlayButton);
        }

        void CreateChapterSelectionContent(Book book, int startChapterCost)
        {
            _currentUnlockedChapterIndex = book.GetFocusedChapterIndex();

            ResetChapters();

            _bookTitleLabel.text = book.GetDisplayTitle();
        
            var chapterNumber = 0;
            foreach (var chapter in book.Chapters)
            {
                var bookCardUI = BookChapterUI.Create(_prefabBookChapterUI, _bookChapterContainer);

                bookCardUI.PurchaseChapterButtonClicked += BookChapterUI_PurchaseChapterButtonClicked;
                bookCardUI.PlayChapterButtonClicked += BookChapterUI_PlayChapterButtonClicked;
                bookCardUI.ResumeChapterButtonClicked += BookChapterUI_ResumeChapterButtonClicked;
                bookCardUI.RestartBookButtonClicked += BookChapterUI_RestartBookButtonClicked;
                bookCardUI.PinBookToggled += BookChapterUI_PinBookToggled;
                bookCardUI.RestartButtonClicked += BookChapterUI_RestartButtonClicked;
                // The card is then registered with the scroll snap for paging and also kept in
                // _bookChapterUIs for teardown.
                bookCardUI.Initialize(chapter, book.GetDisplayTitle(), startChapterCost);
            
                _horizontalScrollSnap.AddChild(bookCardUI.gameObject);
                _bookChapterUIs.Add(bookCardUI);
                chapterNumber++;
            }

            // Sets the label and button for the focused page immediately instead of waiting for a
            // page-changed event.
            UpdateCurrentChapterDisplay( _currentUnlockedChapterIndex );

            _horizontalScrollSnap.StartingScreen = _currentUnlockedChapterIndex;
            
            // GoToScreen runs only when the snap is elsewhere; for example, focused index 2 with
            // current page 0 scrolls to the third card.
            if (_horizontalScrollSnap.CurrentPage != _currentUnlockedChapterIndex)
            {
                _horizontalScrollSnap.GoToScreen( _currentUnlockedChapterIndex );
            }

        }

        /// <summary>
        /// Detaches the cards from the scroll snap, then unhooks each tracked card's handlers and
        /// destroys it through Remove. The list is emptied so the next build starts from zero
        /// cards.
        /// </summary>
        void ResetChapters()
        {
            if (_bookChapterUIs == null)
            {
                _bookChapterUIs = new List<BookChapterUI>();
            }

            _horizontalScrollSnap.RemoveAllChildren(out GameObject[] removedChildObjects);
        
            foreach (var bookChapter in _bookChapterUIs)
            {
                bookChapter.PurchaseChapterButtonClicked -= BookChapterUI_PurchaseChapterButtonClicked;
                bookChapter.PlayChapterButtonClicked -= BookChapterUI_PlayChapterButtonClicked;
                bookChapter.ResumeChapterButtonClicked -= BookChapterUI_ResumeChapterButtonClicked;
                bookChapter.RestartBookButtonClicked -= BookChapterUI_RestartBookButtonClicked;
                bookChapter.PinBookToggled -= BookChapterUI_PinBookToggled;
                bookChapter.RestartButtonClicked -= BookChapterUI_RestartButtonClicked;
                
                bookChapter.Remove();
            }
        
            _bookChapterUIs.Clear();
        }

        /// <summary>
        /// Receives a zero-based page, so page 1 of 5 cards reads "Chapter 2 of 5". The go-to
        /// button is enabled only while away from the focused page.
        /// </summary>
        void UpdateCurrentChapterDisplay( int selectedPage)
        {
            _gotoCurrentChapterButton.interactable = selectedPage == _currentUnlockedChapterIndex ? false : true;

            if ( _horizontalScrollSnap != null && _horizontalScrollSnap.ChildObjects != null)
            {
                _chapterNumberLabel.text = $"Chapter {selectedPage+1} of {_horizontalScrollSnap.ChildObjects.Length}";
            }
        }

        void OnClickScrollToCurrentChapter()
        {
            _horizontalScrollSnap.GoToScreen( _currentUnlockedChapterIndex );
        }
        
        /// <summary>
        /// Purchase and play clicks both go to OnStartChapterRequested; each property callback is
        /// optional, and an unset one makes the click a no-op.
        /// </summary>
        void BookChapterUI_PurchaseChapterButtonClicked( Chapter chapter)
        {
            WindowProperties.OnStartChapterRequested?.Invoke(chapter);
        }
        
        void BookChapterUI_PlayChapterButtonClicked( Chapter chapter)
        {
            WindowProperties.OnStartChapterRequested?.Invoke(chapter);
        }

        void BookChapterUI_ResumeChapterButtonClicked( Chapter chapter)
        {
            WindowProperties.OnResumeChapterRequested?.Invoke(chapter);
        }

        void BookChapterUI_RestartBookButtonClicked( Chapter chapter)
        {
            WindowProperties.OnRestartBookRequested?.Invoke(chapter);
        }

        void BookChapterUI_RestartButtonClicked( Chapter chapter)
        {
            WindowProperties.OnRestartRequested?.Invoke(chapter);
        }
        
        /// <summary>
        /// The card reports only the new pinned flag; the book comes from the window properties,
        /// because every card belongs to that book.
        /// </summary>
        void BookChapterUI_PinBookToggled( bool isPinned)
        {
            WindowProperties.OnPinBookRequested?.Invoke(WindowProperties.Book, isPinned);
        }

        void OnClickOverlayButton()
        {
            WindowProperties.OnClickOverlayButton?.Invoke();
        }
    }
}
