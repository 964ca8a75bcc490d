using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.Utils;
using ZALVITIX.Mobile.Data.CurrencyGeneration;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// Controls the <see cref="AppBarState"/> of the game and provides and transitions between different states.
    /// The AppBar contains the back, home, keys and diamonds buttons, the settings buttons and the app logo.
    /// </summary>
    public class AppBarUIController : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Invoked when the back button UI is clicked on.
        /// </summary>
        public event Action BackButtonClicked;

        /// <summary>
        /// Invoked when the home button UI is clicked on.
        /// </summary>
        public event Action HomeButtonClicked;

        /// <summary>
        /// Invoked when the app button is clicked on.
        /// </summary>
        public event Action AppButtonClicked;

        /// <summary>
        /// Invoked when the settings button is clicked on.
        /// </summary>
        public event Action SettingsButtonClicked;

        /// <summary>
        /// Invoked when the diamonds shop button is clicked on.
        /// </summary>
        public event Action DiamondShopButtonClicked;

        /// <summary>
        /// Invoked when the key shop button is clicked on.
        /// </summary>
        public event Action KeyShopButtonClicked;

        #endregion

        #region Editoronly Serialized Variables

        /// <summary>
        /// The background image.
        /// </summary>
        [SerializeField]
        private GameObject _headerBackground;

        /// <summary>
        /// Label to show the current screen context.
        /// </summary>
        [SerializeField]
        private Text _screenTitleLabel;
        [SerializeField] private CanvasGroup _screenTitleCanvasGroup;

        /// <summary>
        /// One of two button areas to toggle the app bars display between disabled (button areas disabled) and hidden (button areas activated).
        /// </summary>
        [SerializeField]
        [Header("Tap Areas")]
        private Button _tapAreaTop;

        /// <summary>
        /// The bottom one of two button areas to toggle the app bars display between disabled (button areas disabled) and hidden (button areas activated).
        /// </summary>
        [SerializeField]
        private Button _tapAreaBottom;

        /// <summary>
        /// Navigation button to go back to Home screen.
        /// </summary>
        [SerializeField]
        [Header("Navigation Buttons")]
        private Button _homeButton;
        [SerializeField] private CanvasGroup _homeButtonCanvasGroup;

        /// <summary>
        /// Navigation button to go back to the previous state.
        /// </summary>
        [SerializeField] private Button _backButton;
        [SerializeField] private Image _backButtonImage;
        [SerializeField] private Sprite _whiteBackButton;
        [SerializeField] private Sprite _pinkBackButton;
        [SerializeField] private CanvasGroup _backButtonCanvasGroup;

        /// <summary>
        /// App logo button to click to go to the main screen.
        /// </summary>
        [SerializeField] private Button _appLogoButton;
        [SerializeField] private CanvasGroup _appLogoButtonCanvasGroup;

        /// <summary>
        /// Settings button to open the settings menu.
        /// </summary>
        [SerializeField] private Button _settingsButton;
        [SerializeField] private CanvasGroup _settingsButtonCanvasGroup;

        /// <summary>
        /// UI element including several features about the diamonds currency.
        /// </summary>
        [SerializeField] private AppBarCurrencyUI _diamondsUI;

        /// <summary>
        /// UI element including several features about the keys currency.
        /// </summary>
        [SerializeField] private AppBarCurrencyUI _keysUI;

        /// <summary>
        /// UI element displaying informaton about the current book, such as chapter and scene number or name.
        /// </summary>
        [SerializeField]
        [Header("Book Info")]
        private CanvasGroup _bookInfoCanvasGroup;
        [SerializeField] private TMP_Text _bookInfoLabel;

        /// <summary>
        /// Time in seconds before fading out the Home button and BookInfo UI, if enabled.
        /// </summary>
        [SerializeField]
        private int _hideDelaySeconds = 5;

        /// <summary>
        /// How long it should take for the fade into the enabled appbar.
        /// </summary>
        [SerializeField]
        private float _fadeInDuration = 100;

        /// <summary>
        /// How long it should take for the fade out of the appbar.
        /// </summary>
        [SerializeField]
        private float _fadeOutDuration = 300;

        #endregion

        #region Properties

        /// <summary>
        /// The state the app bar currently shows.
        /// </summary>
        public AppBarState CurrentState { get; private set; }

        #endregion

        #region Private Variables

        private string _currentBookTitle;

        private Coroutine _hideHomeButtonCoroutine;
        private Coroutine _hideBookInfoCoroutine;

        private Coroutine _fadeHomeButtonTransition;
        private Coroutine _fadeSettingsButtonTransition;
        private Coroutine _fadeBookInfoTransition;

        private Coroutine _waitForKeyAnimationCoroutine;
        private Coroutine _waitForDiamondAnimationCoroutine;

        #endregion

        #region Interface

        /// <summary>
        /// Sets the current state and applies the changed look.
        /// Stores the state in <see cref="CurrentState"/>.
        /// </summary>
        /// <param name="state">The new state to show.</param>
        public void SetState(AppBarState state)
        {
            // The state methods run before CurrentState is updated, because OnEnterInGameState
            // compares against the previous state. Any value not listed below falls through to the
            // disabled layout.
            switch (state)
            {
                case AppBarState.InGame:
                    OnEnterInGameState();
                    break;
                case AppBarState.BookStore:
                    OnEnterBookStoreState();
                    break;
                case AppBarState.Shop:
                    OnEnterShopState();
                    break;
                case AppBarState.Book:
                    OnEnterBookState();
                    break;
                case AppBarState.PopupDefault:
                    OnEnterPopupDefaultState();
                    break;
                case AppBarState.PopupKeepCurrency:
                    OnEnterPopupKeepCurrencyState();
                    break;
                case AppBarState.SecondaryScreen:
                    OnEnterSecondaryScreenState();
                    break;
                case AppBarState.PremiumChoice:
                    OnEnterPremiumChoiceState();
                    break;
                case AppBarState.OutOfKeys:
                    OnEnterOutOfKeysState();
                    break;
                case AppBarState.OutOfDiamonds:
                    OnEnterOutOfDiamondsState();
                    break;
                case AppBarState.ChapterEnd:
                    OnEnterChapterEndState();
                    break;
                case AppBarState.ChapterReward:
                    OnEnterChapterRewardState();
                    break;
                default:
                    OnEnterDisabledState();
                    break;
            }

            // Assigned last so the enter methods above still see the state being left.
            CurrentState = state;
        }

        /// <summary>
        /// Sets the screen title label. Multiple screens use this UI to show screen context.
        /// </summary>
        /// <param name="title"></param>
        public void SetScreenTitle(string title)
        {
            _screenTitleLabel.text = title;
        }

        /// <summary>
        /// Sets the book title for showing book and chapter information.
        /// </summary>
        /// <param name="title"></param>
        public void SetBookTitle(string title)
        {
            _currentBookTitle = title;
        }

        /// <summary>
        /// Sets the keys UI to show a display value.
        /// To show a new value while animating the number upwards, use <see cref="OnKeysUpdated"/>.
        /// </summary>
        /// <param name="value">The value to show</param>
        public void SetKeys(int value)
        {
            _keysUI.SetCurrencyValue(value);
        }

        /// <summary>
        /// Handles a new value of the key currency.
        /// If the new value is less, the UI element will be animated accordingly.
        /// If the new value is greater, the number will be counted up to show the new value.
        /// </summary>
        /// <param name="value">The new key value. This should be higher than the <see cref="SetKeys"/> current currency value.</param>
        public void OnKeysUpdated(int value)
        {
            // Makes the keys counter visible for the animation even if the current state hides it.
            // It also cancels any pending hide that would fire mid-count.
            ShowKeys();

            // When the animation ends, the current state is applied again, so a counter the state
            // hides gets hidden again. For InGame this only restarts the delayed hide, since the
            // state is unchanged.
            _keysUI.AnimateCurrency(value, () => SetState(CurrentState));
        }

        /// <summary>
        /// Sets the diamonds UI to show a display value.
        /// To show a new value while animating the number upwards, use <see cref="OnDiamondsUpdated"/>.
        /// </summary>
        /// <param name="value">The value to show</param>
        public void SetDiamonds(int value)
        {
            _diamondsUI.SetCurrencyValue(value);
        }

        /// <summary>
        /// Handles a new value of the diamonds currency.
        /// If the new value is less, the UI element will stay where it is.
        /// If the new value is greater, the number will be counted up to show the new value.
        /// </summary>
        /// <param name="value">The new diamonds value. This should be higher than the <see cref="SetDiamonds"/> current currency value.</param>
        public void OnDiamondsUpdated(int value)
        {
            // Makes the diamonds counter visible for the animation even if the current state hides
            // it, and cancels any pending hide.
            ShowDiamonds();

            // Reapplies the current state when the count finishes, which restores the state's own
            // currency visibility.
            _diamondsUI.AnimateCurrency(value, () => SetState(CurrentState));
        }

        /// <summary>
        /// Sets the int value next to the keys icon to show the next key to be generated.
        /// </summary>
        /// <param name="seconds">The time in seconds to show next to the key icon.</param>
        public void SetKeyGenerationTime(int seconds)
        {
            _keysUI.SetCurrencyGenerationTime(seconds);
        }

        /// <summary>
        /// Passes the currency generation soft cap from <paramref name="properties"/> to the keys UI.
        /// </summary>
        /// <param name="properties">The store configuration fetched from the backend.</param>
        public void UpdateStoreSettings(ICurrencyGenerationProperties properties)
        {
            _keysUI.CurrencySoftCap = properties.CurrencyGenerationSoftCap;
        }

        #endregion

        #region States

        /// <summary>
        /// The header starts hidden until a state shows it. Listeners are added once here, so each
        /// click raises its event exactly once.
        /// </summary>
        private void Awake()
        {
            HideHeaderBackground();

            // Tapping the top area brings the in-game buttons back and restarts the hide timer.
            _tapAreaTop.onClick.AddListener(OnClickShowIngameAppbar);
            _homeButton.onClick.AddListener(OnHomeButtonClicked);
            _appLogoButton.onClick.AddListener(OnAppButtonClicked);
            _backButton.onClick.AddListener(OnBackButtonClicked);
            _settingsButton.onClick.AddListener(OnSettingsButtonClicked);

            _diamondsUI.ShopButtonClicked += OnClickOpenDiamondShop;
            _keysUI.ShopButtonClicked += OnClickOpenKeyShop;
        }

        #region Apply States

        private void OnEnterInGameState()
        {
            EnableTapAreas();
            HideScreenTitle();
            HideBackButton();
            HideAppLogoButton();
            HideDiamonds();
            HideKeys();
            HideHeaderBackground();

            // The fade-in and book info refresh run only when arriving from a different state.
            // Coming from PremiumChoice counts as staying in game. Reapplying InGame after a
            // currency animation therefore does not flash the buttons again.
            if (CurrentState != AppBarState.InGame && CurrentState != AppBarState.PremiumChoice)
            {
                // only animate if the current mode was different to minimize unwanted UI updates
                FadeTransitionButtons(true, _fadeInDuration);
                UpdateBookInfo();
            }

            // Runs on every entry, including re-entry, so the countdown restarts each time InGame
            // is applied.
            StartDelayedHide();
        }

        private void OnEnterBookStoreState()
        {
            DisableTapAreas();
            // Cancels pending hides and running fades first, so a timer started in game cannot
            // fade buttons out on this screen.
            StopDelayedHide();
            StopFadeTransitions();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideBackButton();
            ShowAppLogoButton();
            ShowSettingsButton();
            ShowDiamonds();
            ShowKeys();
            ShowHeaderBackground();
        }

        private void OnEnterShopState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            // Only the shop uses the pink back sprite; every other state that shows a back button
            // uses the white one.
            ShowPinkBackButton();
            HideAppLogoButton();
            ShowSettingsButton();
            ShowDiamonds();
            ShowKeys();
            ShowHeaderBackground();

        }

        private void OnEnterBookState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideAppLogoButton();
            ShowWhiteBackButton();
            HideSettingsButton();
            ShowDiamonds();
            ShowKeys();
            HideHeaderBackground();
        }

        private void OnEnterPopupDefaultState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideAppLogoButton();
            ShowWhiteBackButton();
            HideSettingsButton();
            HideDiamonds();
            HideKeys();
            HideHeaderBackground();
        }

        /// <summary>
        /// Neither counter is touched here, so the popup keeps whatever currency visibility the
        /// previous state left.
        /// </summary>
        private void OnEnterPopupKeepCurrencyState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideAppLogoButton();
            ShowWhiteBackButton();
            HideSettingsButton();
            HideHeaderBackground();
        }

        private void OnEnterSecondaryScreenState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();

            ShowScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideAppLogoButton();
            ShowWhiteBackButton();
            HideSettingsButton();
            HideDiamonds();
            HideKeys();
            HideHeaderBackground();
        }

        /// <summary>
        /// The delayed hide and fades are not stopped here, so a countdown started in InGame keeps
        /// running across this overlay.
        /// </summary>
        private void OnEnterPremiumChoiceState()
        {
            EnableTapAreas();
            HideScreenTitle();
            HideBookInfo();
            HideSettingsButton();
            HideHeaderBackground();
            HideHomeButton();
            HideBackButton();
            HideAppLogoButton();
            HideKeys();
            ShowDiamonds();
        }

        private void OnEnterOutOfKeysState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideAppLogoButton();
            ShowWhiteBackButton();
            HideSettingsButton();
            HideDiamonds();
            ShowKeys();
            HideHeaderBackground();
        }

        private void OnEnterOutOfDiamondsState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideAppLogoButton();
            ShowWhiteBackButton();
            HideSettingsButton();
            ShowDiamonds();
            HideKeys();
            HideHeaderBackground();
        }

        private void OnEnterDisabledState()
        {
            DisableTapAreas();
            StopDelayedHide();
            StopFadeTransitions();
            StopDelayedHide();

            HideScreenTitle();
            HideBookInfo();
            HideHomeButton();
            HideBackButton();
            HideAppLogoButton();
            HideSettingsButton();
            HideDiamonds();
            HideKeys();
            HideHeaderBackground();
        }

        /// <summary>
        /// The home button, settings button and book info are left as the previous state set them.
        /// </summary>
        private void OnEnterChapterRewardState()
        {
            EnableTapAreas();
            HideScreenTitle();
            HideBackButton();
            HideAppLogoButton();
            ShowDiamonds();
            HideKeys();
            HideHeaderBackground();
        }

        /// <summary>
        /// As with the reward state, the home button, settings button and book info keep their
        /// previous look.
        /// </summary>
        private void OnEnterChapterEndState()
        {
            EnableTapAreas();
            HideScreenTitle();
            HideBackButton();
            HideAppLogoButton();
            HideDiamonds();
            HideKeys();
            HideHeaderBackground();
        }

        #endregion

        #region UI Showing and Hiding

        private void HideHomeButton()
        {
            _homeButtonCanvasGroup.DisableCanvasGroup();
        }

        private void ShowAppLogoButton()
        {
            _appLogoButtonCanvasGroup.EnableCanvasGroup();
        }

        private void HideAppLogoButton()
        {
            _appLogoButtonCanvasGroup.DisableCanvasGroup();
        }

        private void ShowWhiteBackButton()
        {
            _backButtonImage.sprite = _whiteBackButton;
            _backButtonCanvasGroup.EnableCanvasGroup();
        }

        private void ShowPinkBackButton()
        {
            _backButtonImage.sprite = _pinkBackButton;
            _backButtonCanvasGroup.EnableCanvasGroup();
        }

        private void HideBackButton()
        {
            _backButtonCanvasGroup.DisableCanvasGroup();
        }

        private void ShowSettingsButton()
        {
            _settingsButtonCanvasGroup.EnableCanvasGroup();
        }

        private void HideSettingsButton()
        {
            _settingsButtonCanvasGroup.DisableCanvasGroup();
        }

        private void ShowHeaderBackground()
        {
            _headerBackground.SetActive(true);
        }

        private void HideHeaderBackground()
        {
            _headerBackground.SetActive(false);
        }

        private void ShowScreenTitle()
        {
            // Only alpha changes, so the title appears or disappears without affecting input.
            _screenTitleCanvasGroup.alpha = 1;
        }

        private void HideScreenTitle()
        {
            _screenTitleCanvasGroup.alpha = 0;
        }

        #endregion
        private void ShowBookTitleInfomation(string bookInfo)
        {
        }

        private void ShowBookInfo()
        {
        }

        #region Fade transitions

        private void FadeTransitionButtons(bool fadeIn, float duration)
        {
            // Running fades are stopped first so two coroutines never drive the same alpha toward
            // different targets.
            if (_fadeHomeButtonTransition != null)
            {
                StopCoroutine(_fadeHomeButtonTransition);
            }
            if (_fadeSettingsButtonTransition != null)
            {
                StopCoroutine(_fadeSettingsButtonTransition);
            }

            // Input is switched at once while the alpha fades over time. Fading-out buttons cannot
            // be clicked during the fade, and fading-in ones can be clicked immediately.
            _homeButtonCanvasGroup.interactable = fadeIn;
            _homeButtonCanvasGroup.blocksRaycasts = fadeIn;
            _fadeHomeButtonTransition = StartCoroutine(AnimationCoroutines.FadeCanvasGroupAlpha(_homeButtonCanvasGroup, fadeIn ? 1 : 0, duration));

            _settingsButtonCanvasGroup.interactable = fadeIn;
            _settingsButtonCanvasGroup.blocksRaycasts = fadeIn;
            _fadeSettingsButtonTransition = StartCoroutine(AnimationCoroutines.FadeCanvasGroupAlpha(_settingsButtonCanvasGroup, fadeIn ? 1 : 0, duration));
        }

        private void FadeTransitionBookInfo(float targetAlpha, float duration)
        {
            if (_fadeBookInfoTransition != null)
            {
                StopCoroutine(_fadeBookInfoTransition);
            }
        }

        private void HideBookInfo()
        {
            _bookInfoCanvasGroup.alpha = 0;
        }

        private void UpdateBookInfo()
        {
            // A null, empty or whitespace-only title hides the book info instead of showing it.
            if (!string.IsNullOrWhiteSpace(_currentBookTitle))
            {
                ShowBookTitleInfomation(_currentBookTitle);
            }
            else
            {
                HideBookInfo();
            }
        }

        #endregion

        #region TapAreas

        private void EnableTapAreas()
        {
            _tapAreaTop.interactable = true;
        }

        private void DisableTapAreas()
        {
            _tapAreaTop.interactable = false;
            _tapAreaBottom.interactable = false;
        }

        #endregion

        #region Delayed Hide

        private void StartDelayedHide()
        {
            // Only one pair of timers is ever pending, so repeated taps push the hide back rather
            // than stacking hides.
            StopDelayedHide();

            // Both the buttons and the book info fade out after _hideDelaySeconds; with the
            // default of 5, that is five seconds after the last start.
            _hideHomeButtonCoroutine = StartCoroutine(WaitAndHideHomeButtonAsync());
            _hideBookInfoCoroutine = StartCoroutine(WaitAndHideBookInfoAsync());
        }

        private void StopDelayedHide()
        {
            // The handles are not cleared after stopping, so a stale handle may be passed to
            // StopCoroutine again later.
            if (_hideHomeButtonCoroutine != null)
            {
                StopCoroutine(_hideHomeButtonCoroutine);
            }
            if (_hideBookInfoCoroutine != null)
            {
                StopCoroutine(_hideBookInfoCoroutine);
            }
        }

        private void StopFadeTransitions()
        {
            if (_fadeHomeButtonTransition != null)
            {
                StopCoroutine(_fadeHomeButtonTransition);
            }
            if (_fadeSettingsButtonTransition != null)
            {
                StopCoroutine(_fadeSettingsButtonTransition);
            }
            if (_fadeBookInfoTransition != null)
            {
                StopCoroutine(_fadeBookInfoTransition);
            }
        }

        #endregion

        #region Currencies

        private void ShowDiamonds()
        {
            // Stopping the pending hide keeps a queued hide from removing the counter right after
            // it is shown.
            if (_waitForDiamondAnimationCoroutine != null)
            {
                StopCoroutine(_waitForDiamondAnimationCoroutine);
            }

            _diamondsUI.Show();
        }

        private void HideDiamonds()
        {
            if (_waitForDiamondAnimationCoroutine != null)
            {
                StopCoroutine(_waitForDiamondAnimationCoroutine);
            }

            // Hiding waits until neither counter is animating, so an ongoing key count also keeps
            // the diamonds visible, and the reverse.
            _waitForDiamondAnimationCoroutine = StartCoroutine(WaitForCurrencyAnimationAsync(() =>
            {
                _diamondsUI.Hide();
            }));
        }

        private void ShowKeys()
        {
            if (_waitForKeyAnimationCoroutine != null)
            {
                StopCoroutine(_waitForKeyAnimationCoroutine);
            }

            _keysUI.Show();
        }

        private void HideKeys()
        {
            if (_waitForKeyAnimationCoroutine != null)
            {
                StopCoroutine(_waitForKeyAnimationCoroutine);
            }

            // The hide is deferred the same way as for diamonds and waits on both counters.
            _waitForKeyAnimationCoroutine = StartCoroutine(WaitForCurrencyAnimationAsync(() =>
            {
                _keysUI.Hide();
            }));
        }

        #endregion

        #region Coroutines

        private IEnumerator WaitAndHideBookInfoAsync()
        {
            yield return new WaitForSeconds(_hideDelaySeconds);

            FadeTransitionBookInfo(0, _fadeOutDuration);
        }

        private IEnumerator WaitAndHideHomeButtonAsync()
        {
            yield return new WaitForSeconds(_hideDelaySeconds);

            FadeTransitionButtons(false, _fadeOutDuration);
        }

        private IEnumerator WaitForCurrencyAnimationAsync(Action onFinish)
        {
            // Both counters are checked, because an animation in either one keeps any hide
            // pending.
            while (_keysUI.IsAnimating || _diamondsUI.IsAnimating)
            {
                // Polls once per frame; if nothing is animating, onFinish runs in the same frame
                // the coroutine starts.
                yield return new WaitForEndOfFrame();
            }
            onFinish?.Invoke();
        }

        #endregion

        #region UI Interaction

        private void OnHomeButtonClicked()
        {
            HomeButtonClicked?.Invoke();

            Debug.Log("[AppBarUIController] StartLoadingScence 1.0");
            AsyncOperation async = null;
            
            // Any object with this name is destroyed before the loading scene is requested.
            if (GameObject.Find("PELRIMEXClient"))
            {
                Destroy(GameObject.Find("PELRIMEXClient").gameObject);
            }

            // The handler removes itself on the first sceneLoaded callback, so it runs once per
            // click.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onSceneLoadedAction = null;
            onSceneLoadedAction = (scene, mode) =>
            {
                // By the time sceneLoaded fires, async has already been assigned below, so it is
                // not null here.
                Debug.Log("async  Main" + async.isDone);
                SceneManager.sceneLoaded -= onSceneLoadedAction;
            };

            SceneManager.sceneLoaded += onSceneLoadedAction;
            // The single load mode replaces every open scene with "Loading".
            async = SceneManager.LoadSceneAsync("Loading");
        }

        private void OnAppButtonClicked()
        {
            AppButtonClicked?.Invoke();
        }

        private void OnBackButtonClicked()
        {
            BackButtonClicked?.Invoke();
        }

        private void OnSettingsButtonClicked()
        {
            SettingsButtonClicked?.Invoke();
        }

        private void OnClickShowIngameAppbar()
        {
            StartDelayedHide();
            FadeTransitionButtons(true, _fadeInDuration);
            FadeTransitionBookInfo(1, _fadeInDuration);
        }

        private void OnClickOpenDiamondShop()
        {
            DiamondShopButtonClicked?.Invoke();
        }

        private void OnClickOpenKeyShop()
        {
            KeyShopButtonClicked?.Invoke();
        }

        #endregion
        #endregion
    }
}
