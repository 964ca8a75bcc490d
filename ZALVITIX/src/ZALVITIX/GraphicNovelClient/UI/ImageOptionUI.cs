/*
 * Shows one selectable image option as a button and reports clicks through OptionButtonClicked,
 * passing the option from the last ShowImageOption call. ShowImageOption rebinds the button, sets
 * the sprite, resets the state to Normal and picks the gradient material from the premium flag.
 * SetOptionState then animates scale and tint for selection. Scale and color each run as a single
 * coroutine, and a new transition stops the one in progress. Destroy unbinds the button and
 * removes the whole object.
 */
using System;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ImageOptionUI : ThemeUiElement
    {
        public enum OptionState
        {
            Normal,
            Selected,
            Deselected
        }

        [HeaderAttribute("Image Option UI")]
        [SerializeField]
        Image _image;
        [SerializeField]
        Button _button;
        [SerializeField]
        Image _coloredGradientImage;
        [SerializeField]
        Image _frameImage;

        /// <summary>
        /// A uniform factor applied to all three axes of the image while Selected.
        /// </summary>
        [SerializeField]
        float _selectedScaleMultiplier;
        [SerializeField]
        Color _deselectedTintColor;


        [SerializeField]
        Material _defaultOptionMaterial;
        [SerializeField]
        Material _premiumOptionMaterial;

        
        public event Action<IImageOption> OptionButtonClicked;

        Coroutine _scaleTransition;
        Coroutine _colorTransition;
        
        
        IImageOption _option;

        public void ShowImageOption(IImageOption option)
        {
            if (option == null)
            {
                Debug.LogError($"Null {typeof(IImageOption)} in {GetType()}.{nameof(ShowImageOption)}()");
            }
            
            _option = option;

            // Removing old listeners first stops repeated calls from stacking handlers, so one
            // click raises the event once.
            _button.onClick.RemoveAllListeners();
            
            _button.onClick.AddListener(OnOptionButtonClicked);

            // An option without an image keeps whatever sprite the view showed before.
            if (option.Image != null)
            {
                _image.sprite = option.Image;
            }
            
            
            SetOptionState(OptionState.Normal);
            SetupVisuals();
        }

        public void SetOptionState(OptionState state)
        {
            var cTint = Color.white;
            var fScaleMultiplier = 1f;

            // Each state moves one value away from the defaults: Selected scales but stays white,
            // and Deselected tints but stays at scale 1. Switching states animates both values
            // back toward the new targets.
            switch (state)
            {
                case OptionState.Normal:
                    // Use default values.
                    break;

                case OptionState.Selected:
                    fScaleMultiplier = _selectedScaleMultiplier;
                    break;

                case OptionState.Deselected:
                    cTint = _deselectedTintColor;
                    break;
            }

            SetImageScale(fScaleMultiplier);
            SetTintColor(cTint);
        }

        public void Destroy()
        {
            _option = null;
            _button.onClick.RemoveAllListeners();

            UnityEngine.Object.Destroy(gameObject);
        }

        void OnOptionButtonClicked()
        {
            // Handlers receive the option stored by the last ShowImageOption call.
            if (OptionButtonClicked != null)
            {
                OptionButtonClicked(_option);
            }
        }

        void SetImageScale(float scale)
        {
            // Stopping the running transition keeps two coroutines from driving the same scale at
            // once.
            if (_scaleTransition != null)
            {
                StopCoroutine(_scaleTransition);
            }

            _scaleTransition = StartCoroutine(AnimationCoroutines.LerpLocalScale(_image.transform,
                new Vector3(scale, scale, scale), 50f, 0f, AnimationCoroutines.EasingFunction.EaseInOut));
        }

        void SetTintColor(Color tintColor)
        {
            if (_colorTransition != null)
            {
                StopCoroutine(_colorTransition);
            }

            // The image, frame and gradient are passed together, so they share one color
            // transition toward the same tint.
            _colorTransition = StartCoroutine(AnimationCoroutines.ChangeColor(new[] {_image, _frameImage, _coloredGradientImage},
                tintColor, 100f, 0f, AnimationCoroutines.EasingFunction.EaseInOut));
        }
        
        void SetupVisuals()
        {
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
