/*
 * Shows a character's emotion as a tinted frame sprite plus a two-color gradient on a sprite
 * material, with colors looked up in ColorSettingsData by ID. Awake applies the neutral palette at
 * once; SetEmotion then looks up "<id>_frame" for the frame and "<id>" for the gradient, and
 * either animates toward them or sets them directly. Repeated calls with the same ID only
 * re-enable the renderers, and each new transition stops the previous three coroutines so they
 * never write the same colors at once.
 */
using ZALVITIX.GraphicNovel.Utils;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.UI
{
    public class CharacterEmotionColorUI : ThemeUiElement, ICharacterEmotionUI
    {
        [SerializeField] [Header("UI Elements")] private SpriteRenderer _backgroundFrameRenderer;

        [SerializeField] private SpriteRenderer _emotionColorRenderer;

        [SerializeField] private bool _useColorTransition = true;

        [SerializeField] [Header("Animation Settings")] private float _transitionDuration = 300f;

        [SerializeField] private float _transitionDelay = 300f;

        [SerializeField] [Header("Color")] private ColorSettingsData _characterEmotionsColorSettings;

        private Color _backgroundFrameColor;

        private Color[] _emotionColorGradient;

        private Material _emotionColorMaterial;

        private Coroutine _backgroundFrameColorTransition;

        private Coroutine _emotionGradientStartColorTransition;

        private Coroutine _emotionGradientEndColorTransition;

        private string _currentExpressionID;

        public static ICharacterEmotionUI Create(CharacterEmotionColorUI prefab, Transform parent)
        {
            var instance = Instantiate(prefab);
            instance.transform.SetParent(parent, false);

            return instance;
        }

        public void Awake()
        {
            ShaderUtils.SetSpritelocalAtlasPosition(_emotionColorRenderer);

            _backgroundFrameRenderer.color = _characterEmotionsColorSettings.GetColor("em_neutral_frame");
            _emotionColorGradient = _characterEmotionsColorSettings.GetColors("em_neutral");

            // Renderer.material returns this renderer's own material instance, so gradient changes
            // here affect only this character's display.
            _emotionColorMaterial = _emotionColorRenderer.material;
            _emotionColorMaterial.SetColor("_GradientStart", _emotionColorGradient[0]);
            _emotionColorMaterial.SetColor("_GradientEnd", _emotionColorGradient[1]);
        }

        public void SetEmotion(string capabilityID)
        {
            // Renderers are re-enabled before the early return, so a hidden display comes back
            // even when the emotion is unchanged.
            SetRenderersEnabled(true);

            if (_currentExpressionID == capabilityID)
            {
                return;
            }
            _currentExpressionID = capabilityID;

            // Example: "em_neutral" reads palette "em_neutral_frame" for the frame and
            // "em_neutral" for the gradient, as in Awake.
            _backgroundFrameColor = _characterEmotionsColorSettings.GetColor(capabilityID + "_frame");
            _emotionColorGradient = _characterEmotionsColorSettings.GetColors(capabilityID);

            // A gradient needs exactly two colors; anything else, including GetColors' one-element
            // clear fallback, is replaced by magenta so the missing mapping is visible on screen.
            if (_emotionColorGradient == null || _emotionColorGradient.Length != 2)
            {
                Debug.LogError($"Unknown Character Mood Color with capabilityID: {capabilityID} !", this);

                _emotionColorGradient = new[] {Color.magenta, Color.magenta};
            }

            if (_useColorTransition)
            {
                StartColorTransition();
            }
            else
            {
                // Without a transition, the frame and both gradient ends change in the same frame.
                _backgroundFrameRenderer.color = _backgroundFrameColor;
                _emotionColorMaterial.SetColor("_GradientStart", _emotionColorGradient[0]);
                _emotionColorMaterial.SetColor("_GradientEnd", _emotionColorGradient[1]);
            }
        }

        public void Enable()
        {
            SetRenderersEnabled(true);
        }

        public void Disable()
        {
            SetRenderersEnabled(false);
        }

        private void SetRenderersEnabled(bool value)
        {
            // Unity null checks let Enable and Disable run even if a renderer is unassigned or
            // already destroyed.
            if (_backgroundFrameRenderer != null)
            {
                _backgroundFrameRenderer.enabled = value;
            }

            if (_emotionColorRenderer != null)
            {
                _emotionColorRenderer.enabled = value;
            }
        }

        private void StartColorTransition()
        {
            // Stopping each running coroutine first keeps an interrupted transition from
            // continuing to write the previous target colors.
            if (_backgroundFrameColorTransition != null)
                StopCoroutine(_backgroundFrameColorTransition);
            
            if (_emotionGradientStartColorTransition != null)
                StopCoroutine(_emotionGradientStartColorTransition);

            if (_emotionGradientEndColorTransition != null)
                StopCoroutine(_emotionGradientEndColorTransition);
            
            // All three coroutines share one duration and delay, so the frame and both gradient
            // ends start and finish together.
            _backgroundFrameColorTransition = StartCoroutine(AnimationCoroutines.ChangeColor(_backgroundFrameRenderer, _backgroundFrameColor, _transitionDuration, _transitionDelay));
            _emotionGradientStartColorTransition = StartCoroutine(AnimationCoroutines.ChangeColor(_emotionColorMaterial, "_GradientStart", _emotionColorGradient[0], _transitionDuration, _transitionDelay));
            _emotionGradientEndColorTransition = StartCoroutine(AnimationCoroutines.ChangeColor(_emotionColorMaterial, "_GradientEnd", _emotionColorGradient[1], _transitionDuration, _transitionDelay));
        }
    }
}
