/*
 * Displays one selectable story option as a button and reports clicks through events.
 * ShowTextOption stores the option, sets the label and rebinds the button. SetUpVisuals then
 * chooses sprites, margins, outline colour and the cost badge according to whether the option is
 * premium with a positive cost. Clicks normally raise OptionButtonClicked with the option and this
 * view. ExposeInCoreUICanvas moves the canvas to the Core UI sorting layer and switches clicks to
 * PopupOptionButtonClicked until ResetCanvas restores both.
 */
using ZALVITIX.Core.Options;
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class TextOptionUI : ThemeUiElement, IPremiumOptionUI
    {
        [SerializeField, Header("Text Option UI")] private Button _button = null;
        [SerializeField] private Image _buttonTargetImage = null;
        [SerializeField] private Image _buttonOutline = null;

        [SerializeField, Header("Option Text")] private TMP_Text _label = null;
        /// <summary>
        /// Label margins swapped in according to whether the cost badge is shown.
        /// </summary>
        [SerializeField] private Vector4 _defaultMargin;
        [SerializeField] private Vector4 _premiumMargin;

        // Button Sprites
        [SerializeField, Header("Button Sprites")] private Sprite _defaultButton = null;
        [SerializeField] private Sprite _defaultButtonPressed = null;
        [SerializeField] private Sprite _premiumButton = null;
        [SerializeField] private Sprite _premiumButtonPressed = null;

        // Premium Settings
        [SerializeField, Header("Premium Settings")] private CanvasGroup _premiumCanvasgroup = null;
        [SerializeField] private TMP_Text _labelPremiumAmount = null;

        // Canvas
        [SerializeField] private Canvas _canvas = null;

        [SerializeField] private Animator _animator;

        private IOption _option;

        public event Action<IOption, TextOptionUI> OptionButtonClicked;
        public event Action PopupOptionButtonClicked;

        /// <summary>
        /// SpriteState is a struct, so this copy is edited and then assigned back to the button at
        /// the end of SetUpVisuals.
        /// </summary>
        SpriteState _buttonSpriteState = new SpriteState();


        public Animator Animator => _animator;

        public static TextOptionUI Create(TextOptionUI prefab, Transform parent, bool addToBottom = true)
        {
            var newUI = Instantiate(prefab);
            newUI.transform.SetParent(parent, false);
            // Sibling order decides where the option sits among its siblings: last by default,
            // first when addToBottom is false.
            if (addToBottom)
            {
                newUI.transform.SetAsLastSibling();
            }
            else
            {
                newUI.transform.SetAsFirstSibling();
            }
            return newUI;
        }

        public void ShowTextOption(ITextOption option, bool showPremiumOptionCost = true)
        {
            if (option == null)
            {
                UnityEngine.Debug.LogError("Null " + typeof(ITextOption) + GetType() + ".ShowTextOption");
                return;
            }

            _option = option;
            // Listeners are replaced rather than added, so showing a new option on the same view
            // never fires the old handler as well.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(OnOptionButtonClicked);

            _label.text = option.Text;

            SetUpVisuals(showPremiumOptionCost);
        }

        private void SetUpVisuals(bool showPremiumOptionCost)
        {
            // A premium option with a cost of zero or less is styled as a normal option.
            if (_option.IsPremium && _option.PremiumTier.Cost > 0)
            {
                if (_premiumCanvasgroup != null)
                {
                    // With showPremiumOptionCost false, a premium option keeps the default sprites
                    // and hides the badge, but still gets the cost text and the premium outline
                    // colour below.
                    if (showPremiumOptionCost)
                    {
                        _buttonTargetImage.sprite = _premiumButton;
                        _buttonSpriteState.highlightedSprite = _premiumButton;
                        _buttonSpriteState.pressedSprite = _premiumButtonPressed;

                        // Show the diamond and cost
                        UiUtils.EnableCanvasGroup(_premiumCanvasgroup);
                        _label.margin = _premiumMargin;
                    }
                    else // Don't show the cost (e.g., originally purchased)
                    {
                        _buttonTargetImage.sprite = _defaultButton;
                        _buttonSpriteState.highlightedSprite = _defaultButton;
                        _buttonSpriteState.pressedSprite = _defaultButtonPressed;

                        UiUtils.DisableCanvasGroup(_premiumCanvasgroup);
                        _label.margin = _defaultMargin;
                    }
                }

                // This is set whether or not _premiumCanvasgroup exists, so _labelPremiumAmount
                // must be assigned for any premium option with a positive cost.
                _labelPremiumAmount.text = _option.PremiumTier.Cost.ToString();
                _buttonOutline.color = GraphicsManager.GetColor("PremiumOption");
            }
            else // Not a premium option
            {
                if (_premiumCanvasgroup != null)
                {
                    UiUtils.DisableCanvasGroup(_premiumCanvasgroup);
                }

                _label.margin = _defaultMargin;

                _buttonTargetImage.sprite = _defaultButton;
                _buttonSpriteState.highlightedSprite = _defaultButton;
                _buttonSpriteState.pressedSprite = _defaultButtonPressed;

                _buttonOutline.color = GraphicsManager.GetColor("DefaultOption");
            }

            // Writes the edited struct back; without this step the highlighted and pressed sprites
            // set above would not reach the button.
            _button.spriteState = _buttonSpriteState;
        }

        public void DestroyObject()
        {
            _option = null;
            _button.onClick.RemoveAllListeners();
            Destroy(this.gameObject);
        }

        public void ExposeInCoreUICanvas()
        {
            _canvas.overrideSorting = true;
            _canvas.sortingLayerName = "Core UI";
            // overrideSorting must be true for this sorting layer and order to apply to this
            // nested canvas instead of the parent's.
            _canvas.sortingOrder = 20;

            _button.onClick.RemoveAllListeners();
            // While exposed, clicks raise PopupOptionButtonClicked with no arguments instead of
            // OptionButtonClicked.
            _button.onClick.AddListener(OnCoreCanvasOptionButtonClicked);
        }

        public void ResetCanvas()
        {
            _canvas.overrideSorting = false;
            _canvas.sortingLayerName = "Ingame UI";
            _canvas.sortingOrder = 0;

            _button.onClick.RemoveAllListeners();
            // Restores the normal click handler; ShowTextOption also rebinds it.
            _button.onClick.AddListener(OnOptionButtonClicked);
        }

        //========================================
        // CALLBACKS
        //========================================      
        private void OnCoreCanvasOptionButtonClicked()
        {
            if (PopupOptionButtonClicked != null)
            {
                PopupOptionButtonClicked();
            }
        }

        private void OnOptionButtonClicked()
        {
            // When no handler is subscribed, the click is ignored.
            if (OptionButtonClicked != null)
            {
                OptionButtonClicked(_option, this);
            }
        }
    }
}
