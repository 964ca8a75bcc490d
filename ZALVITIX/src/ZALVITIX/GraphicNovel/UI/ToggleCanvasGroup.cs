/*
 * Button-driven on/off toggle that shows its state through the alpha of one CanvasGroup and swaps
 * the button's target graphic between two images. Awake applies the serialized state instantly and
 * subscribes to clicks; each accepted click flips the state, fades the group with the shared
 * confirmation fade duration and raises ValueChanged with the new value. SetToggleState changes
 * the state instantly and does not raise ValueChanged.
 */
using ZALVITIX.GraphicNovel.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace ZALVITIX.GraphicNovel.UI
{
    public class ToggleCanvasGroup : MonoBehaviour
    {

        [SerializeField]
        [Space(10)]
        private CanvasGroup _enabledCanvasGroup;

        [SerializeField]
        [Header("Button")]
        private Button _button;

        [SerializeField]
        private Image _disabledButtonTarget;

        [SerializeField]
        private Image _enabledButtonTarget;

        [SerializeField]
        [Header("Labels")]
        private TMP_Text _enabledLabel;

        [SerializeField]
        private TMP_Text _disabledLabel;

        /// <summary>
        /// Public delegate field; assigning it with = replaces any listeners added earlier.
        /// </summary>
        public Action<bool> ValueChanged;

        [SerializeField]
        private bool _isInteractable = true;

        [SerializeField]
        private bool _isEnabled = true;

        private Coroutine _transitionCoroutine;

        public bool Interactable
        {
            get { return _isInteractable; }
        }

        public bool isEnabled
        {
            get { return _isEnabled; }
        }

        public void SetToggleState(bool toggleState)
        {
            _isEnabled = toggleState;
            _enabledCanvasGroup.alpha = !toggleState ? 0 : 1;
            _button.targetGraphic = !_isEnabled ? _disabledButtonTarget : _enabledButtonTarget;
        }

        public void SetInteractable(bool interactable)
        {
            // Only gates OnToggleClicked; the Button component itself stays clickable.
            _isInteractable = interactable;
        }

        public void SetLabels(string enabledText, string disabledText)
        {
            _disabledLabel.text = disabledText;
            _enabledLabel.text = enabledText;
        }

        private void Awake()
        {
            SetToggleState(_isEnabled);
            _button.onClick.AddListener(OnToggleClicked);
        }

        private void OnDestroy()
        {
            // Removes every onClick listener on this button, including any added by other scripts.
            _button.onClick.RemoveAllListeners();
        }

        private void OnToggleClicked()
        {
            // Clicks while not interactable are ignored entirely: no state change, fade or event.
            if (_isInteractable)
            {
                _isEnabled = !_isEnabled;

                _button.targetGraphic = !_isEnabled ? _disabledButtonTarget : _enabledButtonTarget;

                // Stopping the previous fade first keeps two fades from running on the same
                // CanvasGroup at once.
                if (_transitionCoroutine != null)
                {
                    StopCoroutine(_transitionCoroutine);
                }

                _transitionCoroutine = StartCoroutine(AnimationCoroutines.FadeCanvasGroupAlpha(_enabledCanvasGroup, !_isEnabled ? 0 : 1, AnimationSettingsManager.ConfirmationButtonFadeDuration));

                if (ValueChanged != null)
                {
                    ValueChanged(_isEnabled);
                }
            }
        }
    }
}
