/*
 * Displays an image message in a CanvasGroup panel with a title and a confirm button, and forwards
 * button clicks through ConfirmButtonClicked. Create instantiates the prefab under a parent. The
 * two Show methods enable the panel and fill in the image and labels, and Hide disables the panel
 * again. The button listener is attached once, in Awake.
 */
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.Messages;
using ZALVITIX.GraphicNovel.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ImageMessageUI : ThemeUiElement, IImageMessageUI
    {
        public event Action ConfirmButtonClicked;

        private const string _defaultConfirmButtonText = "确定";

        [SerializeField, Header("Image Message UI")]
        private CanvasGroup _canvasGroup = null;

        [SerializeField]
        private Image _image = null;

        [SerializeField, Header("Labels")]
        private Text _titleLabel = null;

        [SerializeField]
        private Text _confirmButtonLabel = null;

        [SerializeField, Header("Buttons")]
        private Button _confirmButton = null;

        public GameObject GameObject => gameObject;

        public static IImageMessageUI Create(ImageMessageUI prefab, Transform parent)
        {
            var imageMessageUi = Instantiate(prefab);

            // Passing false keeps the prefab's local position, scale and anchors rather than its
            // world placement.
            imageMessageUi.transform.SetParent(parent, false);

            return imageMessageUi;
        }

        public void ShowImageMessage(ImageMessage message)
        {
            UiUtils.EnableCanvasGroup(_canvasGroup);
            
            // When the message has no image, the previous sprite stays on the Image and only a log
            // line is written.
            if (message.Image != null)
            {
                _image.sprite = message.Image;
            }
            else
            {
                Debug.Log($"ImageMessage: {message.ID} missing image data!");
            }
            
            _titleLabel.text = message.Title;
            // A null or empty confirm text falls back to the fixed default label, and the next
            // check maps the literal text "Confirm" to that same default.
            _confirmButtonLabel.text = !string.IsNullOrEmpty(message.ConfirmText) ? message.ConfirmText : _defaultConfirmButtonText;
            if (_confirmButtonLabel.text == "Confirm")
                _confirmButtonLabel.text = _defaultConfirmButtonText;
        }

        public void ShowFullImageMessage(FullImageMessage message)
        {
            UiUtils.EnableCanvasGroup(_canvasGroup);

            if (message.Image != null)
            {
                _image.sprite = message.Image;
            }
            else
            {
                Debug.Log($"ImageMessage: {message.ID} missing image data!");
            }

            // A full image message shows no title or button text, so both labels are cleared and
            // no text from an earlier message remains.
            _titleLabel.text = string.Empty;
            _confirmButtonLabel.text = string.Empty;
        }

        public void Hide()
        {
            UiUtils.DisableCanvasGroup(_canvasGroup);
        }

        #region Unity

        private void Awake()
        {
            // Added once here rather than in each Show call, so repeated messages do not add more
            // handlers.
            _confirmButton.onClick.AddListener(OnConfirmButtonClicked);
        }

        #endregion

        private void OnConfirmButtonClicked()
        {
            ConfirmButtonClicked?.Invoke();
        }
    }
}
