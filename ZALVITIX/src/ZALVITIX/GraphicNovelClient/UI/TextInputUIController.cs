using System;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// Controller for TextInputUI instances
    /// </summary>
    public class TextInputUIController : MonoBehaviour
    {
        #region Inspector fields

		/// <summary>
		/// Target parent transfrom for dynamically cloned UI's
		/// </summary>
		[SerializeField]
        private RectTransform _container;

		/// <summary>
		/// For enabling / disabling the whole text input
		/// </summary>
		[SerializeField]
        private CanvasGroup _canvasGroup;

        #endregion

        #region Private fields

		/// <summary>
		/// Instance of dynamically created TextInputUI
		/// </summary>
		private TextInputUI _textInputUI;

		#endregion

		#region Default settings members

		[SerializeField]
        [Header("Default Settings")]
        private string _placeholderLabel = "Enter text ...";

        /// <summary>
        /// Passed to the input UI on every show, together with the placeholder text.
        /// </summary>
        [SerializeField]
        private int _characterLimit = 16;

		#endregion

		#region Unity methods

		private void Awake()
        {
            // Hides input by default
            Hide();

			// Creates instance
			var prefabTextInput = PrefabManager.GetPrefab<TextInputUI>("TextInput");
            // The input instance is created once and reused for every prompt.
            _textInputUI = TextInputUI.Create(prefabTextInput, _container);
        }

		#endregion

		#region Message protocol

		/// <summary>
		/// Shows input / text field 
		/// </summary>
		public void ShowTextInput(string message, string inputDefault, IAudioSFXPlayer sfxPlayer, Action<string> onInputReceived)
        {
            // Shows container
            _canvasGroup.alpha = 1;
            // Interactable and raycast blocking must be on together with alpha, or the field is
            // visible but cannot receive input.
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            // Shows text input and fill data
            _textInputUI.Show(
                message,
                inputDefault,
                _placeholderLabel,
                _characterLimit,
                onInputReceived,
                sfxPlayer
            );
        }

		/// <summary>
		/// Hides input / text field 
		/// </summary>
		public void Hide()
        {
            // Hides container
            _canvasGroup.alpha = 0;
            // Turning these off keeps a hidden field from taking clicks meant for UI below it.
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            // Hides text input
            if (_textInputUI != null)
            {
                _textInputUI.Hide();
            }
        }

		#endregion
	}
}
