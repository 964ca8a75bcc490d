/*
 * Swaps a TextMeshPro text to a hover color and a scaled size while the pointer is over it. It
 * restores the values captured in Awake when the pointer leaves or the component is disabled. Each
 * change is applied only when its flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;


namespace ZALVITIX.GraphicNovel.UI
{
    // Changes text color and/or text size on mouseOver
    [RequireComponent(typeof(Button))]
    public class FontMouseOver : UnityEngine.MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _text;

        [Header("Color")]
        [SerializeField]
        private bool _changeColor = true;
        [SerializeField]
        private Color _mouseOverColor = Color.white;
        private Color _defaultColor;

        [Header("Size")]
        [SerializeField]
        private bool _changeSize = true;
        [SerializeField]
        private float _mouseOverSizeModifier = 1.0f;
        private float _defaultTextsize;

        #region API

        void Awake()
        {
            // Defaults are captured only once, so a change to the text's color or size made
            // elsewhere after Awake is overwritten on reset.
            _defaultColor = _text.color;
            _defaultTextsize = _text.fontSize;
        }

        public void OnPointerEnter()
        {
            ApplyMouseOverStyle();
        }

        public void OnPointerExit()
        {
            ResetStyle();
        }

        public void OnDisable()
        {
            ResetStyle();
        }

        private void ApplyMouseOverStyle()
        {
            if(_changeColor)
            {
                _text.color = _mouseOverColor;
            }

            if(_changeSize)
            {
                // The size is scaled from the captured size, not the current one, so repeated
                // enters don't compound; e.g. 24 with a modifier of 1.25 gives 30.
                _text.fontSize = _defaultTextsize * _mouseOverSizeModifier;
            }
        }

        private void ResetStyle()
        {
            if (_changeColor)
            {
                _text.color = _defaultColor;
            }

            if (_changeSize)
            {
                _text.fontSize = _defaultTextsize;
            }
        }

        #endregion
    }
}
