/*
 * Displays one dialogue message with a speaker title, either at once or through timed steps.
 * Enable skips the animation when the requested title and text match what is already shown.
 * Otherwise Show clears the text and, given a transition-in timeline, plays it, waits
 * TextMessageLayoutDelay, animates the layout height to fit the text and then reveals the
 * characters. Redraw runs the same chain after its own timeline. _isPlayingAnimation stays true
 * from a timeline's start until 0.166 seconds after the text is complete, while _isRevealingText
 * covers only the reveal. A legacy Text label, when assigned, replaces the TMP label and skips the
 * character reveal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using TMPro;
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Utils;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class TextMessageUI : ThemeUiElement, ITextMessageUI
    {
        // Message UI
        [SerializeField, Header("Message UI")] private TMP_Text _titleLabel = null;
        [SerializeField] private TMP_Text _messageLabel = null;
        [SerializeField] private Text _textLabel = null;
        [SerializeField] private LayoutElement _messageLabelLayout = null;
        [SerializeField] private IdleReminderImage _idleReminderImage = null;
        /// <summary>
        /// Fixed layout height used in place of the text's measured height while the choice layout
        /// is on.
        /// </summary>
        [SerializeField] private float _choiceLayoutMessageHeight = 135f;

        // Canvas Group
        [SerializeField, Header("Canvas Group")] private CanvasGroup _canvasGroup = null;

        // Animation
        [SerializeField, Header("Animation")] PlayableDirector _transitionInDirector = null;
        [SerializeField] PlayableDirector _redrawDirector = null;
        [SerializeField] PlayableDirector _transitionOutDirector = null;

        // Private properties
        private Coroutine _revealTextCoroutine = null;
        private Coroutine _messageLayoutCoroutine = null;

        private string _messageTitle;
        /// <summary>
        /// In milliseconds; every use divides it by 1000 for WaitForSeconds, so the delay is 0.166
        /// seconds.
        /// </summary>
        private readonly float _reactivationDelayMs = 166;

        private bool _isChoiceLayout = false;
        /// <summary>
        /// Set when a timeline starts and cleared only by delayed callbacks, so it stays true a
        /// little past the end of the visible animation.
        /// </summary>
        private bool _isPlayingAnimation = false;
        private bool _isRevealingText = false;
        
        //========================================
        // PROPERTIES
        //========================================
        public string MessageTitle
        {
            get { return _messageTitle; }
        }

        public bool IsPlayingAnimation
        {
            get { return _isPlayingAnimation; }
        }

        public bool IsRevealingText
        {
            get { return _isRevealingText; }
        }

        public GameObject GameObject
        {
            get { return this.gameObject; }
        }

        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        //========================================
        // FUNCTIONS
        //========================================
        public void Enable(Transform parent, string messageTitle, string messageText)
        {
            transform.SetParent(parent, false);
            // Set the name of the speaker
            _messageTitle = messageTitle;

            // If we're displaying the same text, immediately display it - don't run the whole animation
            bool isSameTextLabel = !string.IsNullOrEmpty(_titleLabel.text) && _titleLabel.text == messageTitle
                                   || string.IsNullOrEmpty(_titleLabel.text) && string.IsNullOrEmpty(messageText);
            // When the legacy Text label is assigned, it is the source of the displayed text.
            string shownText = _textLabel != null ? _textLabel.text : _messageLabel.text;
            // && binds tighter than ||, so this is true when the shown text is non-empty and equal
            // to messageText, or when both are empty. For example, shown "Hello" and new "Hello"
            // match, but shown "" and new "Hi" do not.
            bool isSameMessageLabel = !string.IsNullOrEmpty(shownText) && shownText == messageText
                                      || string.IsNullOrEmpty(shownText) && string.IsNullOrEmpty(messageText);

            // The animation is skipped only when both checks pass; ShowImmediate then writes the
            // same values again and refits the layout.
            if (isSameTextLabel && isSameMessageLabel)
            {
                ShowImmediate(messageTitle, messageText);
            }
            else
            {
                Show(messageTitle, messageText);
            }
        }

        public void Disable()
        {
            // Clearing before Hide means the text is already gone while any transition-out
            // timeline plays.
            ClearText();
            Hide();
        }

        public void Redraw(string messageTitle, string messageText)
        {
            // If there's a coroutine playing, stop it
            if (_revealTextCoroutine != null)
            {
                // Stopping the reveal keeps the previous message from continuing to advance while
                // the new text is drawn.
                StopCoroutine(_revealTextCoroutine);
            }

            // Reset / set properties
            _isRevealingText = false;
            _messageTitle = messageTitle;
            _titleLabel.text = messageTitle;

            // Clear the text so it's hidden no matter how the redraw plays.
            ClearText();

            // Play the animation
            if (_redrawDirector != null && _redrawDirector.playableAsset != null)
            {
                _redrawDirector.Play();
                _isPlayingAnimation = true;
                // End of Redraw animation
                WaitAsync(AnimationSettingsManager.TextMessageLayoutDelay, () =>
                {
                    // Runs after TextMessageLayoutDelay seconds, the same wait used after the
                    // transition-in.
                    AnimateLayoutThenRevealTextAsync(messageText);
                });
            }
            else
            {
                // Without a redraw timeline the text appears at once, and _isPlayingAnimation is
                // left unchanged.
                _canvasGroup.alpha = 1;
                SetTextLabel(messageText);
                UpdateMessageLayout();
            }
        }

        public void SetParentTransform(Transform parent)
        {
            transform.SetParent(parent, false);
        }

        public void SetChoiceUI(bool enabled)
        {
            // Only stored here; it takes effect the next time the layout height is set or
            // animated.
            _isChoiceLayout = enabled;
        }

        public void SkipTextAnimation()
        {
            if (_revealTextCoroutine != null)
            {
                StopCoroutine(_revealTextCoroutine);
            }

            _isRevealingText = false;
            if (_messageLabel != null)
            {
                // Makes every character counted in the label's current text info visible, ending
                // the typewriter effect at once.
                _messageLabel.maxVisibleCharacters = _messageLabel.textInfo.characterCount;
            }

            // Input still counts as busy for 0.166 seconds after a skip, the same delay that
            // follows a normal reveal.
            WaitAsync((_reactivationDelayMs / 1000), () =>
            {
                _isPlayingAnimation = false;
            });
        }
        
        void Awake()
        {
            // Sizes the layout to whatever text the label holds in the scene before UiUtils
            // disables the canvas group.
            UpdateMessageLayout();
            UiUtils.DisableCanvasGroup(_canvasGroup);
        }

        //========================================
        //   SHOW
        //========================================
        private void Show(string messageTitle, string messageText)
        {
            // The label is emptied before the layout update, so the layout is first fitted to
            // empty text; the animated path then grows it to the new text.
            ClearText();
            UpdateMessageLayout();
            if (_transitionInDirector != null && _transitionInDirector.playableAsset != null)
            {
                ShowAnimated(messageTitle, messageText);
            }
            else
            {
                ShowImmediate(messageTitle, messageText);
            }
        }

        private void ShowAnimated(string messageTitle, string messageText)
        {
            _titleLabel.text = messageTitle;
            // The wait that follows uses a fixed setting rather than this timeline's duration, so
            // the layout step can start before the transition-in ends if the setting is shorter.
            _transitionInDirector.Play();
            _isPlayingAnimation = true;
            // End of transition-in animation
            WaitAsync(AnimationSettingsManager.TextMessageLayoutDelay, () =>
            {
                AnimateLayoutThenRevealTextAsync(messageText);
            });
        }

        private void ShowImmediate(string messageTitle, string messageText)
        {
            // Forces full opacity directly, because no timeline runs on this path.
            _canvasGroup.alpha = 1;
            _titleLabel.text = messageTitle;
            SetTextLabel(messageText);
            UpdateMessageLayout();
        }

        //========================================
        //   HIDE
        //========================================
        private void Hide()
        {
            if (_transitionOutDirector != null && _transitionOutDirector.playableAsset != null)
            {
                _transitionOutDirector.Play();
                _isPlayingAnimation = true;
                // The timeline's duration is a double in seconds and is narrowed to float for
                // WaitForSeconds.
                WaitAsync((float) _transitionOutDirector.duration, () =>
                {
                    _isPlayingAnimation = false;
                });
            }
            else
            {
                // Without a transition-out timeline the message simply becomes transparent; the
                // canvas group's interactivity is not touched here.
                _canvasGroup.alpha = 0;
            }
        }

        private void RevealMessageTextAsync(string messageText)
        {
            // Stop the Coroutine so it can't interrupt
            if (_messageLabel == null)
            {
                UnityEngine.Debug.LogErrorFormat("Null {0} in {1}", "_messageLabel", GetType());
                return;
            }
            if (_revealTextCoroutine != null)
            {
                StopCoroutine(_revealTextCoroutine);
            }

            // Set before the text is cleared, so callers see the reveal as in progress straight
            // away.
            _isRevealingText = true;

            // Fresh, empty text for re-drawing
            ClearText();

            if (_textLabel == null)
            {
                _messageLabel.text = messageText;
                // The full text is assigned up front with zero visible characters, so wrapping is
                // final and the coroutine only raises the visible count.
                _messageLabel.maxVisibleCharacters = 0;
                _revealTextCoroutine = StartCoroutine(TextMeshAnimationCoroutines.RevealCharacters(_messageLabel, AnimationSettingsManager.TextAnimationSpeed, () =>
                {
                    _isRevealingText = false;
                    // The completion callback ends the reveal state at once but holds
                    // _isPlayingAnimation for another 0.166 seconds.
                    WaitAsync((_reactivationDelayMs / 1000), () =>
                    {
                        _isPlayingAnimation = false;
                    });
                }));
            }
            else
            {
                // The legacy Text label has no per-character reveal, so the text is set whole and
                // the reveal ends immediately.
                SetTextLabel(messageText);
                _isRevealingText = false;
                WaitAsync((_reactivationDelayMs / 1000), () =>
                {
                    _isPlayingAnimation = false;
                });
            }
        }

        private void AnimateLayoutThenRevealTextAsync(string messageText)
        {
            // Chains the two steps: RevealMessageTextAsync runs only from the layout step's finish
            // callback.
            AnimateMessageLayoutAsync(messageText, () =>
            {
                RevealMessageTextAsync(messageText);
            });
        }

        //========================================
        // PRIVATE FUNCTIONS
        //========================================
        private void ClearText()
        {
            if (_messageLabel != null)
            {
                _messageLabel.text = string.Empty;
                // Zero visible characters keeps any text assigned later hidden until something
                // raises the count.
                _messageLabel.maxVisibleCharacters = 0;
            }
            if (_textLabel != null)
            {
                _textLabel.text = string.Empty;
            }
            if (_idleReminderImage != null)
            {
                // The idle reminder stops whenever the text is cleared, and SetTextLabel restarts
                // it once the full text is shown.
                _idleReminderImage.StopAni ();
            }
        }

        private void AnimateMessageLayoutAsync(string messageText, System.Action onFinish)
        {
            // Stop the Coroutine so it can't interrupt
            if (_messageLayoutCoroutine != null)
            {
                // Only one height animation drives the layout element at a time; a stopped one
                // does not reach its finish callback through this call.
                StopCoroutine(_messageLayoutCoroutine);
            }

            // Measures the new text wrapped at the label's current width with unbounded height,
            // unless the choice layout's fixed height applies.
            float targetHeight = _isChoiceLayout ? _choiceLayoutMessageHeight :
                                                   _messageLabel.GetPreferredValues(messageText, _messageLabel.rectTransform.rect.width, float.PositiveInfinity).y;
            // If the layout already has this height, onFinish runs synchronously in this call
            // rather than after a coroutine.
            if (!Mathf.Approximately(_messageLabelLayout.preferredHeight, targetHeight))
            {
                _messageLayoutCoroutine = StartCoroutine(TextMeshAnimationCoroutines.AnimateLayoutHeight(targetHeight, _messageLabelLayout, AnimationSettingsManager.TextMessageLayoutDurationMs, () =>
                {
                    onFinish();
                }));
            }
            else
            {
                onFinish();
            }
        }

        private void UpdateMessageLayout()
        {
            if (_isChoiceLayout)
            {
                _messageLabelLayout.preferredHeight = _choiceLayoutMessageHeight;
            }
            else
            {
                // Measures the text currently in the label, so calling this right after ClearText
                // fits an empty message.
                Vector2 preferredTextLayoutValues = _messageLabel.GetPreferredValues(_messageLabel.text, _messageLabel.rectTransform.rect.width, float.PositiveInfinity);
                _messageLabelLayout.preferredHeight = preferredTextLayoutValues.y;
            }
        }

        private void WaitAsync(float duration, System.Action onFinish)
        {
            // The coroutine is not stored, so the StopCoroutine calls elsewhere in this class
            // never cancel it.
            StartCoroutine(WaitForSeconds(duration, onFinish));
        }

        private IEnumerator WaitForSeconds(float duration, System.Action onFinish)
        {
            yield return new WaitForSeconds(duration);
            onFinish();
        }

        private void SetTextLabel(string messageText)
        {
            if (_textLabel != null)
                _textLabel.gameObject.SetActive(true);
            // Exactly one label is active: the legacy Text label when it is assigned, otherwise
            // the TMP label.
            _messageLabel.gameObject.SetActive(_textLabel == null);

            if (_textLabel == null)
            {
                _messageLabel.text = messageText;
                // Sets the visible count to the full character count of the new text, undoing the
                // zero set by ClearText.
                _messageLabel.maxVisibleCharacters = _messageLabel.GetTextInfo(messageText).characterCount;
            }
            else
            {
                _textLabel.text = messageText;
            }      
                
            if (_idleReminderImage != null)
            {
                _idleReminderImage.StartAni();
            }
        }
    }
}
