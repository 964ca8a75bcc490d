/*
 * Shows a name-entry prompt and hands the entered string back through a callback. Show sets the
 * field up for name input, fills it with a default value and subscribes the confirm button and the
 * field events. Hide removes every one of those listeners, clears the callback and makes the panel
 * non-interactive. Selecting the field wipes the preset text once and shifts the rect for the
 * on-screen keyboard; ending an edit shifts it back and validates, and confirming validates the
 * current text and then submits it. Awake hides the panel, and Start caches the rect height that
 * the keyboard shift is based on.
 */
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Utils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class TextInputUI : ThemeUiElement
    {
        //========================================
        // EDITOR FIELDS
        //========================================
        [SerializeField] private TMP_Text _messageLabel = null;
        [SerializeField] private TMP_InputField _inputfield = null;
        [SerializeField] private TMP_Text _placeholderLabel = null;
        [SerializeField] private Button _confirmButton = null;
        [SerializeField] private CanvasGroup _canvasGroup = null;
        [SerializeField, Header("Animation")] private PlayableDirector _transitionInDirector = null;
        [SerializeField] private PlayableDirector _transitionOutDirector = null;

        //========================================
        // PRIVATE FIELDS
        //========================================
        private string _inputDefault;
        /// <summary>
        /// The value actually passed to the callback; it changes only through ValidateInput, so it
        /// is never blank unless the default itself is blank.
        /// </summary>
        private string _inputSubmit;
        /// <summary>
        /// Reset on every Show so the preset text is cleared only on the first selection of each
        /// prompt.
        /// </summary>
        private bool _clearedInputDefault;
        private Action<string> _inputCallback;
        private RectTransform _rectTransform;
        /// <summary>
        /// Height captured in Start before any keyboard shift, used as the base for the 0.65
        /// offset.
        /// </summary>
        private float _rectDefaultHeight;
        /// <summary>
        /// Handle to the running keyboard-shift coroutine, kept so a new shift can stop the
        /// previous one instead of both animating the rect at once.
        /// </summary>
        private Coroutine _rectTransformTransition;

        //========================================
        // PUBLIC CREATOR
        //========================================
        public static TextInputUI Create(TextInputUI prefab, Transform parent)
        {
            var newTextInputUI = Instantiate(prefab);
            // Passing false keeps the prefab's local layout values rather than preserving its
            // world position under the new parent.
            newTextInputUI.transform.SetParent(parent, false);
            return newTextInputUI;
        }

        //========================================
        // PUBLIC FUNCTIONS
        //========================================
        public void Show(string message, string inputDefault, string placeholder, int characterLimit, Action<string> onInputReceived, IAudioSFXPlayer sfxPlayer)
        {
            // Audio
            sfxPlayer.Play(AudioConstants.UISounds.Show.Popup);

            // Keyboard
            _inputfield.keyboardType = TouchScreenKeyboardType.NamePhonePad;
            _inputfield.contentType = TMP_InputField.ContentType.Name;
            _inputfield.shouldHideMobileInput = true;
            _inputfield.characterLimit = characterLimit;

            // Style
            _inputDefault = inputDefault;
            // Until the player enters something non-blank, confirming submits this default.
            _inputSubmit = inputDefault;
            _inputfield.text = inputDefault;
            _clearedInputDefault = false;
            _messageLabel.text = message;
            _placeholderLabel.text = placeholder;

            // Callbacks
            _confirmButton.onClick.AddListener(OnClickConfirmButton);
            _confirmButton.onClick.AddListener(() =>
            {
                // Audio
                sfxPlayer.Play(AudioConstants.UISounds.Button.PressPositive);
            });

            // Listeners are added without clearing first; Hide removes all of them, so each Show
            // expects the previous prompt to have been hidden.
            _inputfield.onSelect.AddListener(OnSelectInputfield);
            _inputfield.onEndEdit.AddListener(OnEndEditInputfield);
            // Submit and end-edit share one handler, so pressing return and leaving the field both
            // restore the layout and validate.
            _inputfield.onSubmit.AddListener(OnEndEditInputfield);
            _inputCallback = onInputReceived;

            // UI
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            // Animation
            if (_transitionInDirector != null && _transitionInDirector.playableAsset != null) _transitionInDirector.Play();
        }

        private void SubmitPlayerInput(string input)
        {
            // The callback runs before Hide while _inputCallback is still set; Hide then clears it
            // along with every listener.
            if (_inputCallback != null) _inputCallback(input);
            Hide();
        }

        //========================================
        // MONOBEHAVIOUR FUNCTIONS
        //========================================
        public void Hide()
        {
            _confirmButton.onClick.RemoveAllListeners();
            _inputfield.onSelect.RemoveAllListeners();
            _inputfield.onEndEdit.RemoveAllListeners();
            _inputfield.onSubmit.RemoveAllListeners();
            _inputCallback = null;
            
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            if (_transitionOutDirector != null && _transitionOutDirector.playableAsset != null) _transitionOutDirector.Play();
        }

        void Awake()
        {
            // Starting hidden leaves the panel non-interactive and not blocking raycasts until
            // Show is called.
            Hide();
        }

        void Start ()
        {
            _rectTransform = transform as RectTransform;
            // Read only once here; if the rect is resized after Start, the keyboard offset still
            // uses this height.
            _rectDefaultHeight = _rectTransform.rect.height;
        }

        //========================================
        // INPUT FIELD CALLBACK FUNCTIONS
        //========================================
        private void OnClickConfirmButton()
        {
            // Validating first matters: it replaces blank text with the default and updates
            // _inputSubmit, which is the value that gets submitted.
            ValidateInput(_inputfield.text);
            SubmitPlayerInput(_inputSubmit);
        }

        private void OnSelectInputfield(string input)
        {
            EnableMobileKeyboardLayout();
            // Clear the preset input
            if (!_clearedInputDefault)
            {
                // Clears the preset once so the player types a fresh value; if they leave it
                // blank, ValidateInput puts the default back.
                _inputfield.text = string.Empty;
                _clearedInputDefault = true;
            }
            // The placeholder is shown while editing, and ValidateInput hides it again.
            _placeholderLabel.gameObject.SetActive(true);
        }

        private void OnEndEditInputfield(string input)
        {
            DisableMobileKeyboardLayout();
            ValidateInput(input);
        }

        private void ValidateInput(string input) 
        {
            // Whitespace-only input counts as empty: with default "Hero", input "   " puts "Hero"
            // back into both the field and _inputSubmit, while "Ace" is kept as typed.
            bool inputIsValid = !string.IsNullOrWhiteSpace(input);
            _inputfield.text = inputIsValid ? input : _inputDefault;
            _inputSubmit = inputIsValid ? input : _inputDefault;
            _placeholderLabel.gameObject.SetActive(false);
        }

        //========================================
        // PRIVATE FUNCTIONS
        //========================================
        private void EnableMobileKeyboardLayout()
        {
            // Stopping the previous coroutine first keeps a single lerp driving the rect; the
            // target passes 0.65 of the default height, e.g. 260 for a panel 400 units tall.
            if (_rectTransformTransition != null) StopCoroutine(_rectTransformTransition);
            _rectTransformTransition = StartCoroutine(
                        AnimationCoroutines.LerpRectTransformMinMax(_rectTransform,
                                                          0, 0, 0, (0.65f * _rectDefaultHeight),
                                                          200, 0,
                                                          AnimationCoroutines.EasingFunction.EaseInOut));
        }

        private void DisableMobileKeyboardLayout()
        {
            // Same stop-then-start pattern, passing zero where the keyboard layout passed the 0.65
            // offset.
            if (_rectTransformTransition != null) StopCoroutine(_rectTransformTransition);
            _rectTransformTransition = StartCoroutine(
                        AnimationCoroutines.LerpRectTransformMinMax(_rectTransform,
                                                          0, 0, 0, 0,
                                                          200, 0,
                                                          AnimationCoroutines.EasingFunction.EaseInOut));
        }
    }
}
