/*
 * Drives one chapter card in a horizontally scrolling chapter list. Create instantiates the prefab
 * under a parent. Initialize then fills the texts, picks the main button's label, icon and click
 * handler from the book and chapter state, wires the restart and pin controls, and loads the card
 * art asynchronously. Each click is re-raised as a C# event carrying the stored chapter, so the
 * owner subscribes to these events and never touches the Unity listeners. Remove detaches the
 * Unity listeners and the pin click handler, then destroys the card's GameObject.
 */
using ZALVITIX.Core.UI;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using UnityEngine.UI.Extensions;

using Chapter = ZALVITIX.GraphicNovel.BookStore.Chapter;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class BookChapterUI : MonoBehaviour
    {
        [SerializeField]
        Image _chapterBookArt;

        /// <summary>
        /// Its aspect ratio is set from the loaded sprite's rect so the art keeps its proportions.
        /// </summary>
        [SerializeField]
        AspectRatioFitter _chapterBookArtFitter;
    
        [SerializeField]
        TMP_Text _chapterTitle;

        [SerializeField]
        TMP_Text _chapterSummary;

        [SerializeField]
        TMP_Text _chapterReleaseLabel;

        [SerializeField]
        TMP_Text _chapterReleaseTag;

        [SerializeField]
        [Header("Chapter Button")]
        Button _chapterButton;

        [SerializeField]
        TMP_Text _chapterButtonLabel;

        [SerializeField]
        Image _chapterButtonImage;

        /// <summary>
        /// Shown only in the Unlocked state, where it displays the start cost; every other state
        /// and the completed-book path deactivate it and zero its alpha.
        /// </summary>
        [SerializeField]
        CanvasGroup _premiumCanvasGroup;

        [SerializeField]
        TMP_Text _premiumAmountLabel;

        [SerializeField]
        [Header("Chapter State Icons")]
        Sprite _iconPlay;

        [SerializeField]
        Sprite _iconRestart;

        [SerializeField]
        Sprite _iconSoon;

        [SerializeField]
        Sprite _iconCompleted;

        [SerializeField]
        Sprite _iconLocked;

        [SerializeField]
        [Header("Buttons")]
        Button _restartButton;

        [SerializeField]
        Toggle _pinToggle;

        /// <summary>
        /// Applied to the pin toggle's graphic while the toggle is on; _pinButtonNormalColor is
        /// restored when it turns off.
        /// </summary>
        [SerializeField]
        Color _pinButtonTintColor;

        Chapter _chapter;
        /// <summary>
        /// Kept from Initialize because SetChapterState reads it for the premium amount label in
        /// the Unlocked case.
        /// </summary>
        int _startChapterCost;
        /// <summary>
        /// Captured in Awake from the pin graphic before any pin value change can tint it.
        /// </summary>
        Color _pinButtonNormalColor;
        /// <summary>
        /// Created on the first Initialize and reused afterwards, so the toggle is wrapped only
        /// once per card.
        /// </summary>
        ToggleWithClickEvent _pinToggleWithClickEvent;
       

        /// <summary>
        /// All five events carry the chapter passed to Initialize; which one a click raises depends
        /// on the handler attached by SetChapterState, SetBookCompleted or the restart button
        /// wiring.
        /// </summary>
        public event System.Action<Chapter> PurchaseChapterButtonClicked;
        public event System.Action<Chapter> PlayChapterButtonClicked;
        public event System.Action<Chapter> ResumeChapterButtonClicked;
        public event System.Action<Chapter> RestartBookButtonClicked;
        public event System.Action<Chapter> RestartButtonClicked;


        /// <summary>
        /// Raised with the pin toggle's isOn value when the pin is clicked.
        /// </summary>
        public event System.Action<bool> PinBookToggled;

        /// <summary>
        /// Instantiates the prefab and reparents it with worldPositionStays false, so the card
        /// takes its layout from the new parent. It then places the card last or first among its
        /// siblings; the card still needs Initialize afterwards.
        /// </summary>
        public static BookChapterUI Create(BookChapterUI prefab, Transform parent, bool addToBottom = true)
        {
            var chapterCardUI = Instantiate<BookChapterUI>(prefab);

            chapterCardUI.transform.SetParent(parent, false);

            if (addToBottom)
            {
                chapterCardUI.transform.SetAsLastSibling();
            } 
            else
            {
                chapterCardUI.transform.SetAsFirstSibling();
            }

            return chapterCardUI;
        }

        /// <summary>
        /// Called after the owner subscribes to the card's events. The title, description and
        /// release tag come straight from the chapter, while the button setup depends on book
        /// completion first and chapter state second.
        /// </summary>
        public void Initialize(Chapter chapter, string bookTitle, int startChapterCost)
        {
            _chapter = chapter;
            _startChapterCost = startChapterCost;

            // Renames the GameObject; for example, a chapter titled "Arrival" appears as "Chapter:
            // Arrival" in the hierarchy.
            name = ("Chapter: " + chapter.Title);

            if (_pinToggleWithClickEvent == null)
            {
                _pinToggleWithClickEvent = new ToggleWithClickEvent(_pinToggle);
            }


            
            // set the chapter title
            _chapterTitle.text = chapter.Title;

            // set the chapter description text
            _chapterSummary.text = chapter.Description;

            
            // set the release date label
            _chapterReleaseLabel.text = "Releases:";

            _chapterReleaseTag.text = chapter.ReleaseTag;
                
            // A completed book shows a Restart Book button on the card whatever the chapter's own
            // state is.
            if (chapter.Book.IsCompleted)
            {
                SetBookCompleted();
            }
            else
            {
                SetChapterState( chapter.State);
            }

            

            _restartButton.interactable = ShouldShowRestartButton(chapter);
                    
            // The restart button always raises RestartButtonClicked; whether it can be pressed was
            // decided just above.
            _restartButton.onClick.AddListener(OnRestartButtonClicked);
            
            _pinToggleWithClickEvent.Clicked += OnPinClicked;
            _pinToggleWithClickEvent.button.onValueChanged.AddListener(OnPinValueChanged);
            // Toggle's isOn setter fires onValueChanged only when the value changes, so the tint
            // follows the book's pinned flag whenever it differs from the toggle's current value.
            _pinToggleWithClickEvent.button.isOn = chapter.Book.IsPinned;

            // The callback applies the sprite when the load completes, which may be after
            // Initialize has returned.
            _chapter.Book?.ChapterCardImageLoader.GetImageAsync().Done(sprite => {
                SetChapterCardSprite(sprite);
            });
        }


        /// <summary>
        /// Clears the Unity listeners added by Initialize and SetChapterState and unhooks the pin
        /// click before destroying the card. Subscribers to the C# events must be detached by the
        /// owner.
        /// </summary>
        public void Remove()
        {
            _chapterButton.onClick.RemoveAllListeners();
            _restartButton.onClick.RemoveAllListeners();
            _pinToggleWithClickEvent.button.onValueChanged.RemoveAllListeners();

            _pinToggleWithClickEvent.Clicked -= OnPinClicked;

            Destroy(this.gameObject);
        }

        /// <summary>
        /// Records the pin graphic's starting colour so OnPinValueChanged can restore it when the
        /// pin is switched off.
        /// </summary>
        void Awake()
        {
            _pinButtonNormalColor = _pinToggle.targetGraphic.color;
        }

        /// <summary>
        /// Each state sets the main button's interactability, label and icon, shows or hides the
        /// premium group, and tints the art white to show it or black to hide it. Only Unlocked,
        /// Purchased and Playing make the button interactable and attach a listener, each to a
        /// different event.
        /// </summary>
        void SetChapterState( Chapter.ChapterState state)
        {
            switch (state)
            {
                case Chapter.ChapterState.ComingSoon:
                    _chapterButton.interactable = false;
                    _chapterButtonLabel.text = "Coming soon";
                    _chapterButtonImage.sprite = _iconSoon;
                    // hide the premium purchase button
                    _premiumCanvasGroup.gameObject.SetActive(false);
                    _premiumCanvasGroup.alpha = 0;
                    // hide the chapter art!
                    _chapterBookArt.color = Color.black;
                        
                    break;

                case Chapter.ChapterState.Locked:
                    _chapterButton.interactable = false;
                    _chapterButtonLabel.text = "Locked";
                    _chapterButtonImage.sprite = _iconLocked;
                    // hide the premium purchase button
                    _premiumCanvasGroup.gameObject.SetActive(false);
                    _premiumCanvasGroup.alpha = 0;
                    // hide the chapter art!
                    _chapterBookArt.color = Color.black;

                    break;

                // The only state that shows the premium group, labelled with the start cost (a
                // cost of 50 shows "50"); its Play button raises PurchaseChapterButtonClicked.
                case Chapter.ChapterState.Unlocked:
                    _chapterButton.interactable = true;
                    _chapterButton.onClick.AddListener(OnPurchaseChapterButtonClicked);
                    _chapterButtonLabel.text = "Play";
                    _chapterButtonImage.sprite = _iconPlay;
                    // show the premium purchase button
                    _premiumCanvasGroup.gameObject.SetActive(true);
                    _premiumCanvasGroup.alpha = 1;
                    _premiumAmountLabel.text = _startChapterCost.ToString();
                    // yep! show the chapter art!
                    _chapterBookArt.color = Color.white;
                    break;

                // Purchased and Playing differ only in label and event: "Play" raises
                // PlayChapterButtonClicked, "Resume" raises ResumeChapterButtonClicked.
                case Chapter.ChapterState.Purchased:
                    _chapterButton.interactable = true;
                    _chapterButton.onClick.AddListener(OnPlayChapterButtonClicked);
                    _chapterButtonLabel.text = "Play";
                    _chapterButtonImage.sprite = _iconPlay;
                    // hide the premium purchase button
                    _premiumCanvasGroup.gameObject.SetActive(false);
                    _premiumCanvasGroup.alpha = 0;
                    // yep! show the chapter art!
                    _chapterBookArt.color = Color.white;
                    break;

                case Chapter.ChapterState.Playing:
                    _chapterButton.interactable = true;
                    _chapterButton.onClick.AddListener(OnResumeChapterButtonClicked);
                    _chapterButtonLabel.text = "Resume";
                    _chapterButtonImage.sprite = _iconPlay;
                    // hide the premium purchase button
                    _premiumCanvasGroup.gameObject.SetActive(false);
                    _premiumCanvasGroup.alpha = 0;
                    // yep! show the chapter art!
                    _chapterBookArt.color = Color.white;

                    break;


                case Chapter.ChapterState.Completed:
                    _chapterButton.interactable = false;
                    _chapterButtonLabel.text = "Completed";
                    _chapterButtonImage.sprite = _iconCompleted;

                    // hide the premium purchase button
                    _premiumCanvasGroup.gameObject.SetActive(false);
                    _premiumCanvasGroup.alpha = 0;

                    // hide the chapter art!
                    _chapterBookArt.color = Color.black;

                    break;
            }

        }
        
        /// <summary>
        /// Used instead of SetChapterState when the whole book is completed. The main button
        /// becomes an interactable Restart Book button, the premium group and art are hidden, and
        /// the separate restart button is disabled.
        /// </summary>
        void SetBookCompleted()
        {
            _chapterButton.interactable = true;
            _chapterButton.onClick.AddListener(OnRestartBookButtonClicked);
            _chapterButtonLabel.text = "Restart Book";
            _chapterButtonImage.sprite = _iconRestart;

            // hide the premium purchase button
            _premiumCanvasGroup.gameObject.SetActive(false);
            _premiumCanvasGroup.alpha = 0;

            // hide the chapter art!
            _chapterBookArt.color = Color.black;

            _restartButton.interactable = false;
        }

        /// <summary>
        /// A null sprite is still assigned but leaves the fitter's ratio unchanged; otherwise ratio
        /// = width / height, so a 600 x 900 rect gives about 0.667.
        /// </summary>
        void SetChapterCardSprite( Sprite sprite)
        {
            _chapterBookArt.sprite = sprite;

            if (sprite != null)
            {
                _chapterBookArtFitter.aspectRatio = sprite.rect.width / sprite.rect.height;
            }
        }

        /// <summary>
        /// Chapter 1 is restartable unless it is Locked or the book is completed. Any other chapter
        /// is restartable when Unlocked, Purchased or Playing, or when it is both focused and
        /// Locked, since &amp;&amp; binds tighter than ||. For example, chapter 3 Completed gives
        /// false, while chapter 3 Locked and focused gives true.
        /// </summary>
        bool ShouldShowRestartButton( Chapter chapter)
        {
            // for the first chapter, let the user restart unless the chapter is locked or the book is completed
            if (chapter.Number == 1)
            {
                return (chapter.State != Chapter.ChapterState.Locked) && (chapter.Book.IsCompleted == false);
            }

            // for all other chapters, only show the restart button if the chapter state is unlocked, purchased, playing, or the focused chapter is locked
            if (chapter.State == Chapter.ChapterState.Unlocked ||
                chapter.State == Chapter.ChapterState.Purchased ||
                chapter.State == Chapter.ChapterState.Playing ||
                chapter.IsFocused() && chapter.State == Chapter.ChapterState.Locked)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Each forwarder raises its event with the chapter stored by Initialize; with no
        /// subscriber the null-conditional makes the click a no-op.
        /// </summary>
        void OnPurchaseChapterButtonClicked()
        {
            PurchaseChapterButtonClicked?.Invoke(_chapter);
        }

        void OnPlayChapterButtonClicked()
        {
            PlayChapterButtonClicked?.Invoke(_chapter);
        }

        void OnResumeChapterButtonClicked()
        {
            ResumeChapterButtonClicked?.Invoke(_chapter);
        }

        void OnRestartButtonClicked()
        {
            RestartButtonClicked?.Invoke(_chapter);
        }

        void OnRestartBookButtonClicked()
        {
            RestartBookButtonClicked?.Invoke(_chapter);
        }

        /// <summary>
        /// Tints the pin graphic while it is on and restores the colour captured in Awake when it
        /// is off.
        /// </summary>
        void OnPinValueChanged( bool isOn)
        {
            _pinToggle.targetGraphic.color = isOn ? _pinButtonTintColor : _pinButtonNormalColor;
        }
        
        /// <summary>
        /// Reports the toggle's isOn value at the moment Clicked fires; nothing happens with no
        /// subscriber, and true is sent if the toggle reference is missing.
        /// </summary>
        void OnPinClicked()
        {
            if (PinBookToggled != null)
            {
            
                if (_pinToggle != null)
                {
                    PinBookToggled( _pinToggle.isOn);
                }
                else
                {
                    PinBookToggled( true);
                }
            }
            
        }
    }
}
