/*
 * Shows one customization choice as a button with a character preview, and reports clicks together
 * with the option it was given. ShowCustomizationOption stores the option and rewires the button.
 * It then draws the option's character through the linked CharacterCustomizationUI, resets the
 * state to Normal and picks the gradient material. After that, SetOptionState drives the look: it
 * animates the preview's scale and tints the preview layers along with this item's frame and
 * gradient images. Each animation runs as a coroutine whose handle is kept, so the next state
 * change stops the previous one first.
 */
using ZALVITIX.GraphicNovel.Options;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class CharacterCustomizationOptionUI : ThemeUiElement
    {
        /// <summary>
        /// Only Selected changes the scale and only Deselected changes the tint; Normal restores
        /// scale 1 and a white tint.
        /// </summary>
        public enum OptionState
        {
            Normal,
            Selected,
            Deselected,
        }

        public event Action<ICustomizationOption> OptionButtonClicked;

        [SerializeField]
        private CharacterCustomizationUI _characterCustomizationUI = null;

        [SerializeField]
        private Button _button = null;

        [SerializeField]
        private Image _coloredGradientImage = null;

        [SerializeField]
        private Image _frameImage = null;

        [SerializeField]
        private float _selectedScaleMultiplier = 0f;

        [SerializeField]
        private Color _deselectedTintColor = Color.white;

        [SerializeField]
        private Material _defaultOptionMaterial = null;

        [SerializeField]
        private Material _premiumOptionMaterial = null;

        private ICustomizationOption _option = null;
        private Coroutine _scaleTransition = null;
        private Coroutine _colorTransition = null;

        public void ShowCustomizationOption(ICustomizationOption option)
        {
            if (option == null)
            {
                Debug.LogError($"Null {typeof(ICustomizationOption)} in {GetType()}.{nameof(ShowCustomizationOption)}()");
            }

            _option = option;

            // Clearing first means calling this again on the same item leaves exactly one click
            // handler instead of stacking them.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnOptionButtonClicked);

            // The as cast yields null when the asset is not a character, and ShowCharacter then
            // logs and draws nothing.
            ShowCharacter(option.AssetInstance as GraphicNovel.Assets.IGraphicNovelCharacter);
            SetOptionState(OptionState.Normal);
            SetupVisuals();
        }

        public void SetOptionState(OptionState state)
        {
            var tintColor = Color.white;
            var scaleMultiplier = 1f;

            // Example: Selected with a multiplier of 1.2 animates the preview toward (1.2, 1.2,
            // 1.2) with a white tint; Deselected animates back to scale 1 and fades to the
            // deselected tint.
            switch (state)
            {
                case OptionState.Normal:
                    break;
                case OptionState.Selected:
                    scaleMultiplier = _selectedScaleMultiplier;
                    break;
                case OptionState.Deselected:
                    tintColor = _deselectedTintColor;
                    break;
            }

            SetCharacterScale(scaleMultiplier);
            SetTintColor(tintColor);
        }

        public void Destroy()
        {
            _option = null;

            // Listeners are removed before the object goes away, and Destroy(gameObject) below
            // resolves to Unity's static destroy call, which takes effect after the current frame.
            _button.onClick.RemoveAllListeners();

            Destroy(gameObject);
        }

        private void ShowCharacter(GraphicNovel.Assets.IGraphicNovelCharacter character)
        {
            if (character == null)
            {
                Debug.LogFormat("{0} requires a character of type {1}", GetType(), typeof(GraphicNovel.Assets.IGraphicNovelCharacter));
                return;
            }

            this._characterCustomizationUI.DrawCharacter(character);
        }

        private void OnOptionButtonClicked()
        {
            // Passes the option stored by ShowCustomizationOption, which Destroy resets to null.
            OptionButtonClicked?.Invoke(_option);
        }

        private void SetCharacterScale(float scale)
        {
            if (_scaleTransition != null)
            {
                // Stopping the running lerp keeps two scale animations from fighting over the same
                // transform when states change quickly.
                StopCoroutine(_scaleTransition);
            }

            _scaleTransition = StartCoroutine(AnimationCoroutines.LerpLocalScale(_characterCustomizationUI.transform, new Vector3(scale, scale, scale), 50f));
        }

        private void SetTintColor(Color tintColor)
        {
            // The preview layers fade through CharacterCustomizationUI's own coroutine; this item
            // fades only its frame and gradient images.
            _characterCustomizationUI.SetTintColor(tintColor);

            if (_colorTransition != null)
            {
                StopCoroutine(_colorTransition);
            }

            _colorTransition = StartCoroutine(AnimationCoroutines.ChangeColor(new[] { _frameImage, _coloredGradientImage }, tintColor, 100f));
        }

        private void SetupVisuals()
        {
            //There is some issue with the Image Component if it contains a Subsprite Material and we animate the Color.
            //Therefore the ColoredGradientImage must use a different Material as the "Normal" Material.
            if (_option.IsPremium)
            {
                _coloredGradientImage.material = _premiumOptionMaterial;
            }
            else
            {
                _coloredGradientImage.material = _defaultOptionMaterial;
            }
        }
    }
}
