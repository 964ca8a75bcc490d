/*
 * Keeps a Button's visuals in step with its interactable state. It can apply a named ColorBlock
 * from GraphicsManager, tint listed graphics with the block's normal or disabled color, and switch
 * two sets of graphics on and off. OnEnable applies everything once when GraphicsManager is
 * initialized. Update then polls the button each frame and reapplies the tint and graphic switches
 * only when interactable changes.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Button))]
    public class ButtonStyler : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        [Header("Tint Graphics")]
        [SerializeField]
        private bool _tintGraphics = true;

        [Header("Button Colors")]
        [SerializeField]
        private bool _setColorBlock = false;
        [SerializeField]
        private string _colorBlockId;

        [SerializeField]
        private int _colorBlockIdIndex;

        // color references
        [SerializeField]
        private Graphic[] _tintableGraphics;

        // disable/enable other graphics based on interactable state
        [Header("Interactable switches Graphics")]
        [SerializeField]
        private bool _switchGraphics;
        [SerializeField]
        private Graphic[] _interactableGraphics;
        [SerializeField]
        private Graphic[] _disabledGraphics;

        // interactable state
        private bool _isInteractable;

        #region API

        void OnEnable()
        {
            // Falls back to the sibling Button, which RequireComponent guarantees, when the
            // serialized reference is unset.
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            // initial state
            _isInteractable = _button.interactable;

            // trigger button setup (outside editor or registered managers update this)
            if (GraphicsManager.IsInitialized)
            {
                // SetColorBlock runs first because UpdateTextColor reads the colors that it may
                // have just replaced on the button.
                SetColorBlock();
                UpdateTextColor();
                SwitchGraphics();
            }
        }

        public void SetColorBlock()
        {
            // All three conditions must hold; an empty id or a cleared _setColorBlock leaves the
            // button's existing colors untouched.
            if (!string.IsNullOrEmpty(_colorBlockId) && _setColorBlock && _button != null)
            {
                _button.colors = GraphicsManager.GetColorBlock(_colorBlockId);
            }
        }

        /// <summary>
        /// Comparing against the last seen value in _isInteractable catches a change made by any
        /// code within one frame, without needing an event.
        /// </summary>
        void Update()
        {
            // udpate graphics based on button interactable state change
            if (_button != null && _button.interactable != _isInteractable)
            {
                UpdateTextColor();
                SwitchGraphics();
                _isInteractable = _button.interactable;
            }
        }

        public void UpdateTextColor()
        {
            // update tint color of graphic elements
            if (_tintGraphics && _button != null && _tintableGraphics != null)
            {
                foreach (Graphic graphic in _tintableGraphics)
                {
                    if (graphic != null)
                    {
                        // When interactable is true, every listed graphic gets colors.normalColor;
                        // when false, it gets colors.disabledColor. The highlighted and pressed
                        // colors are not used here.
                        graphic.color = (_button.interactable) ? _button.colors.normalColor : _button.colors.disabledColor;
                    }
                }
            }
        }

        private void SwitchGraphics()
        {
            // enable/disable graphics based on interactable state
            if (_switchGraphics && _button != null)
            {
                // interactable
                if (_interactableGraphics != null && _interactableGraphics.Length > 0)
                {
                    // Interactable graphics are shown exactly when the button is interactable and
                    // disabled graphics exactly when it is not, so the two sets alternate.
                    foreach (Graphic graphic in _interactableGraphics)
                    {
                        if (graphic != null)
                        {
                            graphic.gameObject.SetActive(_button.interactable);
                        }
                    }
                }

                // not interactable
                if (_disabledGraphics != null && _disabledGraphics.Length > 0)
                {
                    foreach (Graphic graphic in _disabledGraphics)
                    {
                        if (graphic != null)
                        {
                            graphic.gameObject.SetActive(!_button.interactable);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
