/*
 * Presents one text message through either of two message UIs, one with a countdown timer and one
 * without, and switches between them while keeping the same title and text. Enable, Redraw and
 * SetTimerActive store the state. UpdateMessageUI applies it: it disables the previously active
 * UI, parks it under the disabled parent and enables the chosen one. Calls that concern only the
 * visible UI go to the active one, while Disable and the animation queries cover both UIs.
 */
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class DialogueMessageTimerUIWrapper : ITextMessageUI
    {
        private ITextMessageUI _messageUiWithTimer;
        private ITextMessageUI _messageUiWithoutTimer;
        private ITextMessageUI _activeMessageUI;
        private IChoiceTimerUI _timerUI;

        private Transform _enabledParentTransform;
        private Transform _disabledParentTransform;

        private string _messageTitle;
        private string _messageText;

        private bool _isEnabled;
        private bool _isTimerActive;
        
        public DialogueMessageTimerUIWrapper(ITextMessageUI uiWithTimer, ITextMessageUI uiWithoutTimer, Transform disabledParentTransform)
        {
            _messageUiWithTimer = uiWithTimer;
            _messageUiWithoutTimer = uiWithoutTimer;

            _disabledParentTransform = disabledParentTransform;

            // Starts with the timerless UI so GameObject and RectTransform have a target before
            // the first Enable.
            _activeMessageUI = _messageUiWithoutTimer;
            // The timer component must sit on the with-timer UI's GameObject; it is looked up once
            // here.
            _timerUI = _messageUiWithTimer.GameObject.GetComponent<IChoiceTimerUI>();
        }

        public string MessageTitle => _messageTitle;
        /// <summary>
        /// Both UIs are checked because the one just switched away from may still be animating.
        /// </summary>
        public bool IsPlayingAnimation => _messageUiWithTimer.IsPlayingAnimation || _messageUiWithoutTimer.IsPlayingAnimation;
        public bool IsRevealingText => _messageUiWithTimer.IsRevealingText || _messageUiWithoutTimer.IsRevealingText;

        public GameObject GameObject => _activeMessageUI.GameObject;
        public RectTransform RectTransform => _activeMessageUI.RectTransform;

        public void Enable(Transform parent, string messageTitle, string messageText)
        {
            _isEnabled = true;
            
            // Stored so UpdateMessageUI can parent whichever UI becomes active; SetParentTransform
            // below moves only the active UI and does not change this value.
            _enabledParentTransform = parent;

            _messageTitle = messageTitle;
            _messageText = messageText;

            _timerUI.ResetTimer();

            UpdateMessageUI();
        }

        public void Redraw(string messageTitle, string messageText)
        {
            _messageTitle = messageTitle;
            // Kept so that a later switch between the timer and timerless UI shows the current
            // text rather than the text given to Enable.
            _messageText = messageText;

            _activeMessageUI.Redraw(messageTitle, messageText);
        }

        public void SkipTextAnimation()
        {
            _activeMessageUI.SkipTextAnimation();
        }

        public void Disable()
        {
            _messageUiWithTimer.Disable();
            // Both are disabled because either one could have been shown since the last switch.
            _messageUiWithoutTimer.Disable();

            _isEnabled = false;

            _timerUI.ResetTimer();
        }
        
        public void SetParentTransform(Transform parent)
        {
            _activeMessageUI.SetParentTransform(parent);
        }

        public void SetTimerActive(bool active)
        {
            _isTimerActive = active;

            // While disabled this only records the flag, and the choice takes effect at the next
            // Enable.
            UpdateMessageUI();
        }

        public void SetTimerValue(float value)
        {
            //We should not update the value of a timer while it is not visible!
            if (!_isEnabled || !_isTimerActive)
            {
                return;
            }

            _timerUI.SetTimerValue(value);
        }

        public void SetChoiceUI(bool enabled)
        {
            _activeMessageUI.SetChoiceUI(enabled);
        }

        private void UpdateMessageUI()
        {
            if (!_isEnabled)
            {
                return;
            }

            // Even when the UI does not change, Enable is called again, so the UI picks up the
            // stored parent and text.
            var messageUi = _isTimerActive ? _messageUiWithTimer : _messageUiWithoutTimer;

            if (_activeMessageUI != messageUi)
            {
                _activeMessageUI.Disable();
                _activeMessageUI.SetParentTransform(_disabledParentTransform);
            }

            _activeMessageUI = messageUi;
            _activeMessageUI.Enable(_enabledParentTransform, _messageTitle, _messageText);
        }
    }
}
