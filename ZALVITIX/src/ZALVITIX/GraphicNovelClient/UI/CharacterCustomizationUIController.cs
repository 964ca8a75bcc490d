/*
 * Drives a character-customization choice dialog: ShowChoice fills a layout sized to the number of
 * available options with pooled option widgets, and clicking one selects it and fades in a confirm
 * button styled as default or premium. The confirm click hands the selected option to the stored
 * choice component's Choose. Enter and exit Timeline directors are bound at runtime to the option
 * widgets through tracks named "Option0", "Option1", and so on, plus "Selected". The
 * IPremiumOptionUI members can raise the confirm button to a higher sorting layer and reroute its
 * click to an event, and ResetCanvas restores the normal confirm handling.
 */
using System;
using System.Collections;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.UI;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Options;
using ZALVITIX.GraphicNovel.Audio;

using ZALVITIX.GraphicNovel.Utils;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Components;
using System.Collections.Generic;
using System.Linq;

using ZALVITIX.Core.Options;

using ZALVITIX.Core.Data;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;
using UnityEngine.Playables;

namespace ZALVITIX.GraphicNovelClient.UI
{

    /// <summary>
    /// Unity component holding the whole dialog; Awake must run before ShowChoice, because the
    /// pool, the layout dictionary and the option list are created there.
    /// </summary>
    public class CharacterCustomizationUIController : MonoBehaviour , ZALVITIX.GraphicNovel.UI.IPremiumOptionUI
    {
        #region Inspector Variables

        [SerializeField] CanvasGroup _mainCanvasGroup;          // _uiContainer
        [SerializeField] TMP_Text _questionLabel;             // _textMessage (text area)

        [Header("Option Button")]
        [SerializeField] Button _confirmButton;               // _buttonOk
        [SerializeField] Image _buttonTargetImage;            // UI Panel
        [SerializeField] Image _buttonOutline;                // Outline Image

        [Header("Button Sprites")]
        [SerializeField] Sprite _defaultButton;
        [SerializeField] Sprite _defaultButtonPressed;
        [SerializeField] Sprite _premiumButton;
        [SerializeField] Sprite _premiumButtonPressed;

        [Header("Option Label")]
        [SerializeField] TMP_Text _confirmLabel;              // Text of Confirm Button
        [SerializeField] Vector4 _defaultMargin;              // Default left margins
        [SerializeField] Vector4 _premiumMargin;              // Premium Text left margins
        [SerializeField] CanvasGroup _confirmCanvasGroup;     // Hole UI Confirm button

        [SerializeField] Canvas _confirmationButtonCanvas;    // Sorting order cfg of UI container 

        // This array stores the layout configurations associated with each corresponding amount of displayed options. 
        [SerializeField] OptionLayout[] _optionLayouts;

        [SerializeField] Transform _optionPoolContainer;

        [Serializable]
        public class OptionLayout
        {
            public GameObject layoutContainer;    // Parent object of option buttons 
            public Transform[] optionContainers;  // All option button objects
        }

        [Header("Premium Settings")]
        [SerializeField] CanvasGroup _premiumCanvasgroup;     // Hide premium price
        [SerializeField] TMP_Text _labelPremiumAmount;        // Premium button coin's amount
        
        [Header("Directors")]
        [SerializeField] private PlayableDirector _transitionInDirector;
        [SerializeField] private PlayableDirector _transitionOutDirector;
        private const int _maxOptions = 5;
        private const string _defaultConfirmButtonText = "Confirm";
        #endregion

        #region Private Variables

        /// <summary>
        /// Option widgets currently shown, in the order they were added, so a widget's list index
        /// is the N of its "OptionN" Timeline track.
        /// </summary>
        private List<CharacterCustomizationOptionUI> _optionUIs;

        private IChoiceComponent _choiceComponent;
        
        private CharacterCustomizationOptionUI _optionPrefab;
        private ICustomizationOption _selectedOption;
        private CharacterCustomizationOptionUI _selectedOptionUI;

        /// <summary>
        /// Layouts keyed by how many option containers each one has, so a key of 3 means a layout
        /// with three slots.
        /// </summary>
        private Dictionary<int, OptionLayout> _availableOptionLayouts;
        private ObjectPool<CharacterCustomizationOptionUI> _optionUiObjectPool;

        private Coroutine _confirmButtonCanvasGroupTransition;
        private UnityEngine.UI.SpriteState _buttonSpriteState = default(UnityEngine.UI.SpriteState);

        /// <summary>
        /// True while a director is playing, from Play until a wait of that director's duration
        /// ends, so ShowContainer knows to stop any running transition before starting another.
        /// </summary>
        private bool _isPlayingAnimation;

        /// <summary>
        /// Set by SelectOption and read by the confirm sound listener that ShowChoice adds, to
        /// choose between the premium and the normal confirm sound.
        /// </summary>
        private bool _isCurrentOptionSelectedPremium;
        #endregion

        #region Unity Callbacks

        /// <summary>
        /// HideContainer runs while _optionUIs is still null, so it takes the immediate
        /// DisableCanvasGroup path instead of the exit animation.
        /// </summary>
        public void Awake()
        {
            // hide choice selections
            HideContainer();
            HideOptionLayouts();

            // store the available layouts in a dictionary
            _availableOptionLayouts = new Dictionary<int, OptionLayout>();
            foreach (var layout in _optionLayouts)
            {
                // Dictionary.Add throws if two layouts have the same number of containers, so each
                // configured layout needs a distinct slot count.
                _availableOptionLayouts.Add(layout.optionContainers.Length, layout);
            }

            // instantiate everything related to the option choices
            _optionUIs = new List<CharacterCustomizationOptionUI>();
            _optionPrefab = ZALVITIX.GraphicNovel.UI.PrefabManager.GetPrefab<CharacterCustomizationOptionUI>("OptionCustomization");

            // The pool gets the _maxOptions value and this class's create and destroy callbacks,
            // so new widgets come from the prefab under _optionPoolContainer.
            _optionUiObjectPool = new ObjectPool<CharacterCustomizationOptionUI>(_maxOptions, InstantiateOptionUI, DestroyOptionUI);

            // subscribe to the confirm option button
            _confirmButton.onClick.AddListener(OnClickConfirmButton);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The previous widgets go back to the pool and every layout is hidden before the new ones
        /// are placed, so leftovers from an earlier choice do not stay on screen.
        /// </summary>
        public void ShowChoice(CustomizationChoiceComponent<IGraphicNovelCharacter> choiceComponent, IPremiumOptionChecker premiumOptionChecker, IAudioSFXPlayer sfxPlayer)
        {
            // store the current choice component
            _choiceComponent = choiceComponent;

            // clean any active options first
            ClearOptions();
            HideOptionLayouts();

            SetConfirmActive(false);

            // set the choice question text
            _questionLabel.text = choiceComponent.QuestionText;

            // get the amount of available choice options
            int availableOptionsCount = GetAvailableOptionCount(choiceComponent.Options);

            // get the prefab ui layout for the current amount of question options
            var playerChoiceOptions = GetOptionLayout(availableOptionsCount);

            // enable its container so it shows up
            playerChoiceOptions.layoutContainer.SetActive(true);

            // use the prefab layout container to assign the ui to its respective option
            int index = 0;
            // Only available options take a slot, and never more than the chosen layout holds. For
            // example, with four available options and layouts for 2 and 3, only the first three
            // are shown.
            foreach (IOption option in choiceComponent.Options)
            {
                // we only add the option if it's available and the layout has room for it
                if (option.IsAvailable && index < playerChoiceOptions.optionContainers.Length)
                {
                    // we parent the new options inisde their option container as dictated by the prefab
                    AddUiForOption(option, playerChoiceOptions.optionContainers[index++],premiumOptionChecker,sfxPlayer);
                }
            }
            

            // This listener is added next to OnClickConfirmButton, so a confirm click both plays
            // the sound and commits the choice.
            _confirmButton.onClick.AddListener(() =>
            {
                sfxPlayer.Play(_isCurrentOptionSelectedPremium ? AudioConstants.UISounds.Button.Premium : AudioConstants.UISounds.Button.Confirm);
            });

            // Play the intro sound effect.
            sfxPlayer.Play(AudioConstants.UISounds.Show.Image);

            // Show this dialog.
            ShowContainer();
        }

        public void Hide()
        {
            // hide the whole container.
            HideContainer();

            // disable the confirm button cause we are done with our choice
            SetConfirmActive(false);
        }

        #endregion

        #region Private Methods

        #region Container methods

        /// <summary>
        /// With a usable enter director, each "OptionN" output is bound to the widget at index N
        /// before playback; otherwise the main canvas group is simply enabled.
        /// </summary>
        private void ShowContainer()
        {
            _mainCanvasGroup.blocksRaycasts = true;

            if (_isPlayingAnimation) {
                if (_transitionOutDirector.state == PlayState.Playing) {
                    _transitionOutDirector.Stop();
                }
                if (_transitionInDirector.state == PlayState.Playing) {
                    _transitionInDirector.Stop();
                }
            }
                
            // Stops a running confirm-button fade so that its completion callback cannot change
            // the confirm panel after the dialog reopens.
            if (_confirmButtonCanvasGroupTransition != null)
                StopCoroutine(_confirmButtonCanvasGroupTransition);

            if (_transitionInDirector != null && _transitionInDirector.playableAsset != null) {

                var optionUIsArray = _optionUIs.ToArray();
                foreach (var outputPlayableBinding in _transitionInDirector.playableAsset.outputs) {
                    for (var i = 0; i < optionUIsArray.Length; i++) {
                        if (_optionUIs[i] != null && outputPlayableBinding.streamName == ("Option" + i)) {
                            _transitionInDirector.SetGenericBinding(outputPlayableBinding.sourceObject, _optionUIs[i].gameObject);
                        }
                    }
                }
                _transitionInDirector.Play();

                StartCoroutine(Coroutine_inAnimation(_transitionInDirector)); 
            } else {

                UiUtils.EnableCanvasGroup(_mainCanvasGroup);
            }
            
        }

        /// <summary>
        /// The exit Timeline plays only when widgets exist, one has been selected, and the exit
        /// director has an asset; in every other case the main canvas group is turned off at once.
        /// </summary>
        private void HideContainer()
        {
            if (_optionUIs != null
                && _selectedOptionUI != null && _transitionOutDirector != null && _transitionOutDirector.playableAsset != null) {

                // The selected widget is bound to the "Selected" track, and the others are matched
                // to "OptionN" tracks by their position in this filtered array.
                var notSelectedOptions = _optionUIs.Where(option => option != _selectedOptionUI).ToArray();
                foreach (var outputPlayableBinding in _transitionOutDirector.playableAsset.outputs) {
                    
                    if (outputPlayableBinding.streamName == "Selected" && _selectedOptionUI != null) {
                        _transitionOutDirector.SetGenericBinding(outputPlayableBinding.sourceObject, _selectedOptionUI.gameObject);
                    }
                    if (notSelectedOptions.Length > 0) {
                        for (var i = 0; i < notSelectedOptions.Length; i++) {
                            if (_optionUIs[i] != null && outputPlayableBinding.streamName == ("Option" + i)) {
                                _transitionOutDirector.SetGenericBinding(outputPlayableBinding.sourceObject, notSelectedOptions[i].gameObject);
                            }
                        }    
                    }
                    
                }
                
                _transitionOutDirector.Play();
                
                StartCoroutine(Coroutine_inAnimation(_transitionOutDirector)); 
            } else {

                UiUtils.DisableCanvasGroup(_mainCanvasGroup);
            }
        }

        /// <summary>
        /// Used for both the enter and the exit director. It only flags the playing period by
        /// waiting the director's duration in scaled time and then calls onFinish if one was given.
        /// </summary>
        private IEnumerator Coroutine_inAnimation(PlayableDirector director, Action onFinish = null) {
            _isPlayingAnimation = true;
            yield return new WaitForSeconds((float)director.duration);
            _isPlayingAnimation = false;

            if (onFinish != null) {
                onFinish();
            }
        }
        
        #endregion

        #region Option methods

        private void HideOptionLayouts()
        {
            foreach (var layout in _optionLayouts)
            {
                layout.layoutContainer.SetActive(false);
            }
        }

        /// <summary>
        /// The premium price is shown only if the option is premium and the checker reports it has
        /// not been bought. That flag is captured when the widget is added and is used in every
        /// later click on that widget.
        /// </summary>
        private void AddUiForOption(IOption option, Transform parent, IPremiumOptionChecker premiumOptionChecker, IAudioSFXPlayer audioPlayer)
        {
            var optionUI = GetPooledOptionUI();
            bool showPremiumOptionCost = option.IsPremium && !premiumOptionChecker.HasAlreadyPurchased(option);
            // set the parent to be the prefab layout container. This will also unparent it from the pool prefab
            optionUI.transform.SetParent(parent, false);

            // subscribe to the option click event
            optionUI.OptionButtonClicked += (o) => SelectOption(o, optionUI, audioPlayer,showPremiumOptionCost);

            // tell the ui to show the option
            optionUI.ShowCustomizationOption(option as ICustomizationOption);

            _optionUIs.Add(optionUI);
        }

        /// <summary>
        /// The Unity null check skips widgets whose objects are already destroyed. The selection is
        /// cleared too, so no old option can be confirmed after the list is rebuilt.
        /// </summary>
        private void ClearOptions()
        {
            foreach (var optionUI in _optionUIs)
            {
                if (optionUI != null)
                    ReleaseOptionUI(optionUI);
            }
            _optionUIs.Clear();
            
            _selectedOption = null;
            _selectedOptionUI = null;
        }

        // PREMIUM METHODS //

        // After click button option
        private void SelectOption(ICustomizationOption option, CharacterCustomizationOptionUI optionUI, IAudioSFXPlayer audioPlayer, bool showPremiumOptionCost = true)
        {
            // set the selected option and ui
            _selectedOption = option;
            // Kept so that HideContainer can bind this widget to the exit Timeline's "Selected"
            // track.
            _selectedOptionUI = optionUI;
            
            // disable all other options but the selected one
            foreach (var opt in _optionUIs)
            {
                // Only the clicked option stays Selected; all others become Deselected until the
                // selection is undone.
                opt.SetOptionState(opt == optionUI ? CharacterCustomizationOptionUI.OptionState.Selected : CharacterCustomizationOptionUI.OptionState.Deselected);
            }

            // The premium styling applies only when the option is premium and its tier cost is
            // above zero. For example, a premium option costing 50 that was already bought gets
            // premium sprites and a premium confirm sound, but its price is hidden and the label
            // uses the default margin.
            ShowConfirmOption(option);

            // Premium settings
            if ( option.IsPremium && option.PremiumTier.Cost > 0 ) { // If premium
                // Alpha is set here as well as through Enable or DisableCanvasGroup, so the price
                // is shown or hidden at once.
                _premiumCanvasgroup.alpha = ( showPremiumOptionCost ? 1 : 0 );
                if (showPremiumOptionCost) {
                   UiUtils.EnableCanvasGroup(_premiumCanvasgroup); 
                   _confirmLabel.margin = _premiumMargin;
                } else {
                   UiUtils.DisableCanvasGroup(_premiumCanvasgroup); 
                   _confirmLabel.margin = _defaultMargin;
                }
                
                // The cost text is set even when the price group is hidden, so it is already
                // correct if the group is shown later.
                _labelPremiumAmount.text = option.PremiumTier.Cost.ToString();

                        // Set the premium settings.
                _buttonTargetImage.sprite = _premiumButton;
                _buttonSpriteState.highlightedSprite = _premiumButton;
                _buttonSpriteState.pressedSprite = _premiumButtonPressed;
                _buttonOutline.color = GraphicsManager.GetColor("PremiumOption", 4);
                
                _isCurrentOptionSelectedPremium = true;
            } else {
                _premiumCanvasgroup.alpha = 0f;
                _confirmLabel.margin = _defaultMargin;

                // Or set the default settings.
                _buttonTargetImage.sprite = _defaultButton;
                _buttonSpriteState.highlightedSprite = _defaultButton;
                _buttonSpriteState.pressedSprite = _defaultButtonPressed;
                _buttonOutline.color = GraphicsManager.GetColor("DefaultOption", 4);
                
                _isCurrentOptionSelectedPremium = false;
            }

            audioPlayer.Play(AudioConstants.UISounds.Button.Press);
            // SpriteState is a struct, so the edited copy in _buttonSpriteState takes effect only
            // when it is assigned back to the button here.
            _confirmButton.spriteState = this._buttonSpriteState;
        }

        /// <summary>
        /// If the option has no confirm text, null or empty, the button label falls back to
        /// "Confirm".
        /// </summary>
        private void ShowConfirmOption(ICustomizationOption option)
        {
            // set the optional text first
            _confirmLabel.text = !string.IsNullOrEmpty(option.ConfirmText) ? option.ConfirmText : _defaultConfirmButtonText;

            // show the confirm button container now
            FadeTransitionConfirm(true);
        }

        /// <summary>
        /// Every widget goes back to Normal and the confirm button fades out, undoing the Selected
        /// and Deselected states that SelectOption set.
        /// </summary>
        private void UndoSelection()
        {
            // reset all options back to their normal state
            foreach (var option in _optionUIs)
                option.SetOptionState(CharacterCustomizationOptionUI.OptionState.Normal);

            // disable the confirm button
            FadeTransitionConfirm(false);

            // set the selected option to null
            _selectedOption = null;
        }

        // Confirmation
        private void OnClickConfirmButton()
        {
            // disable the confirm button again
            FadeTransitionConfirm(false);

            // now we confirm the actual selection in the new unified way
            _choiceComponent.Choose(_selectedOption);
        }

        private void OnClickBackgroundButton()
        {
            UndoSelection();
        }

        /// <summary>
        /// Sets the confirm panel at once, with no fade, so ShowChoice and Hide start with the
        /// panel fully hidden and not clickable.
        /// </summary>
        private void SetConfirmActive(bool active)
        {
            _confirmCanvasGroup.alpha = active ? 1 : 0;
            _confirmCanvasGroup.interactable = active;
            _confirmCanvasGroup.blocksRaycasts = active;
        }

        /// <summary>
        /// Only one fade runs at a time, because the previous coroutine is stopped first. When the
        /// fade finishes, the final alpha and input state are applied, and the confirm button is
        /// made interactable whichever way the fade went.
        /// </summary>
        private void FadeTransitionConfirm(bool active)
        {
            if (_confirmButtonCanvasGroupTransition != null)
                StopCoroutine(_confirmButtonCanvasGroupTransition);

            // this fades into the confirmation panel
            _confirmButtonCanvasGroupTransition = StartCoroutine(AnimationCoroutines.FadeCanvasGroupAlpha(_confirmCanvasGroup, active ? 1f : 0f,
            AnimationSettingsManager.ConfirmationButtonFadeDuration, AnimationSettingsManager.ConfirmationButtonFadeDelay,
            () =>
            {
                _confirmButton.interactable = true;
                _confirmCanvasGroup.alpha = active ? 1 : 0;
                _confirmCanvasGroup.interactable = active;
                _confirmCanvasGroup.blocksRaycasts = active;
            }));
        }

        #endregion

        #region Option Layouts methods

        /// <summary>
        /// Searches downward for the largest layout that has no more slots than nOptions. For
        /// example, with layouts for 2, 3 and 5, a request for 4 gives the 3-slot layout. Below 2,
        /// it logs an error and returns null.
        /// </summary>
        private OptionLayout GetOptionLayout(int nOptions)
        {
            if (nOptions < 2)
            {
                Debug.LogError("No option layout found.");

                return null;
            }

            if (_availableOptionLayouts.ContainsKey(nOptions))
                return _availableOptionLayouts[nOptions];

            return GetOptionLayout(nOptions - 1);
        }

        #endregion

        #region Pool methods

        // Checks if an IOption is available and returns the number of available options.
        private int GetAvailableOptionCount(IEnumerable<IOption> options)
        {
            // Counts only options whose IsAvailable is true. This count picks the layout size in
            // ShowChoice.
            return options.Where(o => o.IsAvailable).Count();
        }

        // Options Pool

        private CharacterCustomizationOptionUI InstantiateOptionUI()
        {
            // Pool create callback: new widgets are parented under the pool container until
            // AddUiForOption moves them into a layout slot.
            return Instantiate(_optionPrefab, _optionPoolContainer);
        }

        private void DestroyOptionUI(CharacterCustomizationOptionUI optionUI)
        {
            optionUI.Destroy();
        }

        /// <summary>
        /// Pooled widgets are stored inactive, so each one is activated before it is handed out.
        /// </summary>
        private CharacterCustomizationOptionUI GetPooledOptionUI()
        {
            var concreteInstance = _optionUiObjectPool.GetPooledObject();
            concreteInstance.gameObject.SetActive(true);

            return concreteInstance;
        }

        /// <summary>
        /// Deactivates the widget before returning it to the pool, so released widgets stop showing
        /// wherever they were parented.
        /// </summary>
        private void ReleaseOptionUI(CharacterCustomizationOptionUI optionUI)
        {
            optionUI.gameObject.SetActive(false);

            _optionUiObjectPool.ReleaseObjectToPool(optionUI);
        }

        #endregion

        #endregion



        #region IPremiumOptionUI implementation
        public event Action PopupOptionButtonClicked;

        /// <summary>
        /// Puts the confirm button's canvas on the "Core UI" layer at order 20 and makes a click
        /// raise PopupOptionButtonClicked in place of committing the choice. RemoveAllListeners
        /// also drops the sound listeners that ShowChoice added at runtime.
        /// </summary>
        public void ExposeInCoreUICanvas()
        {
            _confirmationButtonCanvas.overrideSorting = true;
            _confirmationButtonCanvas.sortingLayerName = "Core UI";
            _confirmationButtonCanvas.sortingOrder = 20;

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(OnCoreCanvasOptionButtonClicked);
        }

        /// <summary>
        /// Reverses ExposeInCoreUICanvas: it restores the "Ingame UI" layer at order 0 and leaves
        /// OnClickConfirmButton as the only runtime listener.
        /// </summary>
        public void ResetCanvas()
        {
            _confirmationButtonCanvas.overrideSorting = false;
            _confirmationButtonCanvas.sortingLayerName = "Ingame UI";
            _confirmationButtonCanvas.sortingOrder = 0;

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(OnClickConfirmButton);
        }
        #endregion


        /// <summary>
        /// Does nothing if no one has subscribed to PopupOptionButtonClicked.
        /// </summary>
        private void OnCoreCanvasOptionButtonClicked()
        {
            if (PopupOptionButtonClicked != null)
                PopupOptionButtonClicked();
        }
    }

}
