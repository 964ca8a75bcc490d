/*
 * Presents a question with image options that the player selects and then confirms, and passes the
 * chosen option back to the choice component. Awake builds a table of layouts keyed by slot count
 * and a pool of option views. ShowChoice recycles the previous views, picks the layout, fills its
 * slots in order and plays the in-transition. Clicking a view stores the selection and styles the
 * confirm button as premium or default. HideContainer later uses that selection to bind the
 * out-transition. ExposeInCoreUICanvas and ResetCanvas switch the confirm button between raising
 * PopupOptionButtonClicked and confirming the choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.UI;
using ZALVITIX.Core.Utils;

using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Utils;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ImageChoiceUIController : MonoBehaviour, IPremiumOptionUI
    {
        /// <summary>
        /// Passed to the option view pool as its size; it does not cap how many options a layout
        /// may place.
        /// </summary>
        private const int _maxOptions = 5;
        private const string _defaultConfirmButtonText = "Confirm";

        [SerializeField] private CanvasGroup _mainCanvasGroup;
        [SerializeField] private TMP_Text _questionLabel;

        [Header("Option Button")]
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Image _buttonTargetImage;
        [SerializeField] private Image _buttonOutline;

        [Header("Button Sprites")]
        [SerializeField] private Sprite _defaultButton;
        [SerializeField] private Sprite _defaultButtonPressed;

        [SerializeField] private Sprite _premiumButton;
        [SerializeField] private Sprite _premiumButtonPressed;

        [Header("Option Label")]
        [SerializeField] private TMP_Text _confirmLabel;
        [SerializeField] private Vector4 _defaultMargin;
        [SerializeField] private Vector4 _premiumMargin;

        [SerializeField] private CanvasGroup _confirmCanvasGroup;
        [SerializeField] private Canvas _confirmationButtonCanvas;
        /// <summary>
        /// Each layout's slot count becomes its key in _availableOptionLayouts, so no two layouts
        /// may have the same number of slots.
        /// </summary>
        [SerializeField] private OptionLayout[] _optionLayouts;
        [SerializeField] private Transform _optionPoolContainer;

        [Header("Premium Settings")]
        [SerializeField] private CanvasGroup _premiumCanvasgroup;
        [SerializeField] private TMP_Text _labelPremiumAmount;

        [Header("Directors")]
        [SerializeField] private PlayableDirector _transitionInDirector;
        [SerializeField] private PlayableDirector _transitionOutDirector;

        /// <summary>
        /// Views are kept in the order of their slots, and that order matches the "Option0",
        /// "Option1", … track names used by the transitions.
        /// </summary>
        private List<ImageOptionUI> _optionUIs;

        private IChoiceComponent _choiceComponent;
        private ImageOptionUI _optionPrefab;
        /// <summary>
        /// Set by SelectOption and cleared by ClearOptions and UndoSelection; OnClickConfirmButton
        /// passes it to the choice component.
        /// </summary>
        private IImageOption _selectedOption;
        private ImageOptionUI _selectedOptionUI;

        private Dictionary<int, OptionLayout> _availableOptionLayouts;
        private ObjectPool<ImageOptionUI> _optionUiObjectPool;
        /// <summary>
        /// Handle to the running confirm-button fade, kept so that a new fade or ShowContainer can
        /// stop it.
        /// </summary>
        private Coroutine _confirmButtonCanvasGroupTransition;
        /// <summary>
        /// True while Coroutine_inAnimation waits out a director's duration; ShowContainer reads it
        /// to stop transitions that are still playing.
        /// </summary>
        private bool _isPlayingAnimation;
        /// <summary>
        /// Set when a paid premium option is selected, including one already bought; the
        /// confirm-click sound is chosen from it.
        /// </summary>
        private bool _isPremiumOptionIsSelected;

        private SpriteState _buttonSpriteState = new SpriteState();

        #region IPremiumOptionUI
        public event Action PopupOptionButtonClicked;
        #endregion

        public void Awake()
        {
            // Runs before _optionUIs exists, so HideContainer takes its branch without a
            // transition and simply disables the main canvas group.
            HideContainer();

            HideOptionLayouts();

            _availableOptionLayouts = new Dictionary<int, OptionLayout>();

            foreach(var layout in _optionLayouts)
            {
                // The key is the slot count. For example, layouts with 2, 3 and 4 slots give keys
                // 2, 3 and 4; a duplicate count makes Dictionary.Add throw.
                _availableOptionLayouts.Add(layout.optionContainers.Length, layout);
            }

            _optionUIs = new List<ImageOptionUI>();

            _optionPrefab = PrefabManager.GetPrefab<ImageOptionUI>("OptionImage");

            // The pool creates views with InstantiateOptionUI, parented under
            // _optionPoolContainer, and disposes of them with DestroyOptionUI.
            _optionUiObjectPool = new ObjectPool<ImageOptionUI>(_maxOptions, InstantiateOptionUI, DestroyOptionUI);

            _confirmButton.onClick.AddListener(OnClickConfirmButton);
        }

        /// <summary>
        /// The old views are returned to the pool and every layout is hidden before the new layout
        /// is filled. The confirm group is hidden at once, without a fade, so no button from the
        /// last choice stays visible.
        /// </summary>
        public void ShowChoice(ImageChoiceComponent choiceComponent, IPremiumOptionChecker premiumOptionChecker, IAudioSFXPlayer sfxPlayer)
        {
            this._choiceComponent = choiceComponent;

            ClearOptions();
            HideOptionLayouts();
            SetConfirmActive(false);

            this._questionLabel.text = choiceComponent.QuestionText;

            // Only available options are counted. GetOptionLayout then gives the largest layout
            // that has no more slots than that count.
            var nOptions = GetAvailableOptionCount(choiceComponent.Options);

            var layout = GetOptionLayout(nOptions);

            layout.layoutContainer.SetActive(true);

            int index = 0;
            foreach(var option in choiceComponent.Options)
            {
				// The slot guard drops the extra options when the layout has fewer slots. For
				// example, 4 available options with layouts for only 2 and 3 slots show the first
				// three.
				if (option.IsAvailable && index < layout.optionContainers.Length)
				{
					AddUiForOption(option, layout.optionContainers[index++], premiumOptionChecker, sfxPlayer);
				}
            }

            // The lambda reads _isPremiumOptionIsSelected when the button is clicked, not when
            // ShowChoice runs. RemoveAllListeners in ExposeInCoreUICanvas or ResetCanvas also
            // removes it.
            _confirmButton.onClick.AddListener(() =>
            {
                sfxPlayer.Play(_isPremiumOptionIsSelected ? AudioConstants.UISounds.Button.PopupPurchase : AudioConstants.UISounds.Button.Confirm);
            });

            sfxPlayer.Play(AudioConstants.UISounds.Show.Image);

            ShowContainer();
        }

        /// <summary>
        /// Plays the out-transition when a selection exists, and hides the confirm group instantly
        /// whatever the selection.
        /// </summary>
        public void Hide()
        {
            HideContainer();

            SetConfirmActive(false);
        }

        /// <summary>
        /// Unlike Hide, also deactivates every layout container, and it leaves the confirm group as
        /// it is.
        /// </summary>
        public void Reset()
        {
            HideContainer();
            HideOptionLayouts();
        }

        private void ShowContainer()
        {
            // Raycasts are blocked from the start so that clicks are caught during the
            // in-transition. On the timeline path the canvas group is not enabled here.
            _mainCanvasGroup.blocksRaycasts = true;

            // Stops a transition that is still running so the in-transition is not mixed with a
            // half-played out-transition.
            if (_isPlayingAnimation)
            {
                if (_transitionOutDirector.state == PlayState.Playing)
                {
                    _transitionOutDirector.Stop();
                }

                if (_transitionInDirector.state == PlayState.Playing)
                {
                    _transitionInDirector.Stop();
                }
            }

            if(_confirmButtonCanvasGroupTransition != null)
            {
                StopCoroutine(_confirmButtonCanvasGroupTransition);
            }

            if (_transitionInDirector != null && _transitionInDirector.playableAsset != null)
            {
                ImageOptionUI[] options = _optionUIs.ToArray();

                // Each track named "Option" plus an index is bound to the view at that index. For
                // example, "Option2" drives the third slot's view.
                foreach (PlayableBinding output in _transitionInDirector.playableAsset.outputs)
                {
                    for (int optionUIIndex = 0; optionUIIndex < options.Length; optionUIIndex ++)
                    {
                        if(_optionUIs[optionUIIndex] != null && output.streamName == "Option" + optionUIIndex)
                        {
                            _transitionInDirector.SetGenericBinding(output.sourceObject, _optionUIs[optionUIIndex].gameObject);
                        }
                    }  


                }

                _transitionInDirector.Play();

                // Called without onFinish, so the coroutine only keeps _isPlayingAnimation true
                // for the director's duration.
                StartCoroutine(Coroutine_inAnimation(_transitionInDirector));

            }
            else
            {
                UiUtils.EnableCanvasGroup(_mainCanvasGroup);
            }
        }

        private void HideContainer()
        {

            // An out-transition needs a selected view to bind. When nothing is selected, or there
            // is no director asset, the canvas group is disabled at once.
            if (_optionUIs != null && _selectedOptionUI != null && _transitionOutDirector != null && _transitionOutDirector.playableAsset != null)
            {
                // The views that were not chosen, in slot order. For example, views A, B, C with B
                // selected give [A, C], so "Option0" binds A and "Option1" binds C.
                ImageOptionUI[] options = _optionUIs.Where((ImageOptionUI option) => option != _selectedOptionUI).ToArray();


                foreach (PlayableBinding output in _transitionOutDirector.playableAsset.outputs)
                {
                    if (output.streamName == "Selected" && _selectedOptionUI != null)
                    {
                        _transitionOutDirector.SetGenericBinding(output.sourceObject, _selectedOptionUI.gameObject);
                    }

                    if(options.Length > 0)
                    {
                        for (int optionUIIndex = 0; optionUIIndex < options.Length; optionUIIndex++)
                        {
                            if (_optionUIs[optionUIIndex] != null && output.streamName == "Option" + optionUIIndex)
                            {
                                _transitionOutDirector.SetGenericBinding(output.sourceObject, options[optionUIIndex].gameObject);
                            }
                        }
                    }

                }

                _transitionOutDirector.Play();

                StartCoroutine(Coroutine_inAnimation(_transitionOutDirector));
            }
            else
            {
                UiUtils.DisableCanvasGroup(_mainCanvasGroup);
            }
        }

        private void HideOptionLayouts()
        {
            foreach (var layout in _optionLayouts)
            {
                layout.layoutContainer.SetActive(false);
            }
        }

        private void AddUiForOption(IOption option, Transform parent, IPremiumOptionChecker premiumOptionChecker, IAudioSFXPlayer sfxPlayer)
        {
            var optionUI = GetPooledOptionUI();

            // Worked out once, when the view is drawn. An already purchased premium option keeps
            // its premium styling but hides its cost.
            bool showPremiumOptionCost = option.IsPremium
                && !premiumOptionChecker.HasAlreadyPurchased(option);

            optionUI.transform.SetParent(parent, false);

            // The handler closes over this view and its cost flag, and passes the clicked option
            // to SelectOption.
            optionUI.OptionButtonClicked += (prefab) =>
            {
                SelectOption(sfxPlayer, prefab, optionUI, showPremiumOptionCost);
            };

            optionUI.ShowImageOption(option as IImageOption);

            _optionUIs.Add(optionUI);
        }

        /// <summary>
        /// Returns each view to the pool, inactive, and clears the selection. Because of this, a
        /// later HideContainer takes the path without a transition.
        /// </summary>
        private void ClearOptions()
        {
            foreach(var o in _optionUIs)
            {
                if(o != null)
                {
                    ReleaseOptionUI(o);
                }
            }

            _optionUIs.Clear();

            _selectedOption = null;
            _selectedOptionUI = null;
        }

        private void SelectOption(IAudioSFXPlayer sfxPlayer, IImageOption option, ImageOptionUI optionUI, bool showPremiumOptionCost = true)
        {
            _selectedOption = option;
            _selectedOptionUI = optionUI;

            // Exactly one view is marked Selected and all the others Deselected, so the highlight
            // moves on each click.
            foreach (var o in _optionUIs)
            {
                o.SetOptionState(o == optionUI ? 
                    ImageOptionUI.OptionState.Selected :
                    ImageOptionUI.OptionState.Deselected);
            }

            ShowConfirmOption(option);

            // Premium styling needs both the flag and a positive cost; a premium option with cost
            // 0 is styled as default.
            if (option.IsPremium && option.PremiumTier.Cost > 0)
            {
                if (showPremiumOptionCost)
                {
                    UiUtils.EnableCanvasGroup(_premiumCanvasgroup);
                    _confirmLabel.margin = _premiumMargin;
                }
                else
                {
                    UiUtils.DisableCanvasGroup(_premiumCanvasgroup);
                    _confirmLabel.margin = _defaultMargin;
                }

                // The alpha is set directly as well, so the cost panel's visibility follows
                // showPremiumOptionCost whatever the enable and disable helpers do to it.
                _premiumCanvasgroup.alpha = showPremiumOptionCost ? 1 : 0;

                _labelPremiumAmount.text = option.PremiumTier.Cost.ToString();

                _buttonTargetImage.sprite = _premiumButton;
                _buttonSpriteState.highlightedSprite = _premiumButton;
                _buttonSpriteState.pressedSprite = _premiumButtonPressed;
                _buttonOutline.color = GraphicsManager.GetColor("PremiumOption", 4);

                _isPremiumOptionIsSelected = true;
            }
            else
            {
                _premiumCanvasgroup.alpha = 0f;
                _confirmLabel.margin = _defaultMargin;

                _buttonTargetImage.sprite = _defaultButton;
                _buttonSpriteState.highlightedSprite = _defaultButton;
                _buttonSpriteState.pressedSprite = _defaultButtonPressed;
                _buttonOutline.color = GraphicsManager.GetColor("DefaultOption", 4);

                _isPremiumOptionIsSelected = false;
            }

            sfxPlayer.Play(AudioConstants.UISounds.Button.Press);

            // SpriteState is a struct, so the edited copy held in _buttonSpriteState has no effect
            // until it is assigned back to the button.
            _confirmButton.spriteState = _buttonSpriteState;
        }

        private void ShowConfirmOption(IImageOption option)
        {
            // Falls back to "Confirm" when the option's text is null or empty.
            _confirmLabel.text = !String.IsNullOrEmpty(option.ConfirmText) ? option.ConfirmText : _defaultConfirmButtonText;

            FadeTransitionConfirm(true);
        }

        /// <summary>
        /// Returns all views to Normal, fades the confirm button out and forgets the selection.
        /// </summary>
        private void UndoSelection()
        {
            foreach (var optionUI in _optionUIs)
            {
                optionUI.SetOptionState(ImageOptionUI.OptionState.Normal);
            }

            FadeTransitionConfirm(false);

            _selectedOption = null;
            _selectedOptionUI = null;
        }

        /// <summary>
        /// The confirm group only becomes interactable when a selection's fade-in completes, so a
        /// selection normally exists here.
        /// </summary>
        private void OnClickConfirmButton()
        {
            FadeTransitionConfirm(false);
            _choiceComponent.Choose(_selectedOption);
        }

        private void OnClickBackgroundButton()
        {
            UndoSelection();
        }

        /// <summary>
        /// Applies instantly, with no fade and no completion callback.
        /// </summary>
        private void SetConfirmActive(bool active)
        {
            _confirmCanvasGroup.alpha = active ? 1 : 0;
            _confirmCanvasGroup.interactable = active;
            _confirmCanvasGroup.blocksRaycasts = active;
        }

        private void FadeTransitionConfirm(bool active)
        {
            // Stops the previous fade so that two fades cannot work on the same canvas group.
            if (_confirmButtonCanvasGroupTransition != null)
            {
                StopCoroutine(_confirmButtonCanvasGroupTransition);
            }

            _confirmButtonCanvasGroupTransition = StartCoroutine(AnimationCoroutines.FadeCanvasGroupAlpha(
                  _confirmCanvasGroup, active ? 1 : 0, 
                  AnimationSettingsManager.ConfirmationButtonFadeDuration, 
                  AnimationSettingsManager.ConfirmationButtonFadeDelay, () =>
                  {
                      // The button itself is made interactable in both directions; whether it can
                      // be clicked depends on the group flags set next.
                      _confirmButton.interactable = true;

                      _confirmCanvasGroup.alpha = active ? 1 : 0;
                      _confirmCanvasGroup.interactable = active;
                      _confirmCanvasGroup.blocksRaycasts = active;
                  }));
        }

        /// <summary>
        /// Steps down one slot count at a time until a layout is found. For example, 5 options with
        /// keys {2, 3} try 5 and 4, then return the 3-slot layout. Counts below 2 log an error and
        /// return null.
        /// </summary>
        private OptionLayout GetOptionLayout(int nOptions)
        {
            if(nOptions < 2)
            {
                Debug.LogError("No option layout found.");
                return null;
            }

            if (_availableOptionLayouts.ContainsKey(nOptions))
            {
                return _availableOptionLayouts[nOptions];
            }

            return GetOptionLayout(nOptions - 1);
        }

        private int GetAvailableOptionCount(IEnumerable<IOption> options)
        {
            return options.Where(o => o.IsAvailable).Count();
        }

        private ImageOptionUI InstantiateOptionUI()
        {
            return Instantiate<ImageOptionUI>(_optionPrefab, _optionPoolContainer);
        }

        private void DestroyOptionUI(ImageOptionUI optionUI)
        {
            optionUI.Destroy();
        }

        private ImageOptionUI GetPooledOptionUI()
        {
            // Pooled views come back active and are then given a slot parent by AddUiForOption.
            var optionUI = _optionUiObjectPool.GetPooledObject();
            optionUI.gameObject.SetActive(true);

            return optionUI;
        }

        private void ReleaseOptionUI(ImageOptionUI optionUI)
        {
            optionUI.gameObject.SetActive(false);

            _optionUiObjectPool.ReleaseObjectToPool(optionUI);
        }

        /// <summary>
        /// Draws the confirm button on the "Core UI" layer at order 20. It replaces every click
        /// listener, including the sound listener, with one that raises PopupOptionButtonClicked.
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
        /// Undoes ExposeInCoreUICanvas. Only OnClickConfirmButton is re-attached, so the sound
        /// listener from ShowChoice stays removed until the next ShowChoice.
        /// </summary>
        public void ResetCanvas()
        {
            _confirmationButtonCanvas.sortingOrder = 0;
            _confirmationButtonCanvas.sortingLayerName = "Ingame UI";
            _confirmationButtonCanvas.overrideSorting = false;

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(OnClickConfirmButton);
        }

        private void OnCoreCanvasOptionButtonClicked()
        {
            if(PopupOptionButtonClicked != null)
            {
                PopupOptionButtonClicked();
            }
        }

        private IEnumerator Coroutine_inAnimation(PlayableDirector director, Action onFinish = null)
        {
            _isPlayingAnimation = true;

            // WaitForSeconds uses scaled time, so the flag's lifetime follows Time.timeScale and
            // not the director's own clock.
            yield return new WaitForSeconds((float)director.duration);

            _isPlayingAnimation = false;

            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// layoutContainer is switched on and off as a whole, and optionContainers are the slot
        /// parents, filled in array order.
        /// </summary>
        [Serializable]
        public class OptionLayout
        {
            public GameObject layoutContainer;
            public Transform[] optionContainers;
        }
    }
}
