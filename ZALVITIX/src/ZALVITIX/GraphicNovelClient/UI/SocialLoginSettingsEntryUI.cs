/*
 * Binds a SocialLoginSettingsEntry to a row's button, sprite and labels. Init can run again on the
 * same row when the entry changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class SocialLoginSettingsEntryUI : MonoBehaviour
    {
        [SerializeField]
        [Header("Button Sprites")]
        Sprite _buttonEnabledSprite;
        [SerializeField]
        Sprite _buttonDisabledSprite;

        [SerializeField]
        Button _loginButton;
        [SerializeField]
        TMP_Text _usernameLabel;
        [SerializeField]
        TMP_Text _loginButtonLabel;


        public void Init(SocialLoginSettingsEntry data)
        {
            // Removing old listeners first stops a reused row from firing callbacks of earlier
            // entries or firing twice.
            _loginButton.onClick.RemoveAllListeners();

            // IsLoggedIn chooses both the button sprite and the label, so the two always show the
            // same state.
            if (data.IsLoggedIn)
            {
                _loginButton.image.sprite = _buttonEnabledSprite;
                _loginButtonLabel.text = data.LoggedInText;
            }
            else
            {
                _loginButton.image.sprite = _buttonDisabledSprite;
                _loginButtonLabel.text = data.LoggedOutText;
            }
            // The lambda reads data.OnClickLoginButton at click time, so replacing that delegate
            // after Init changes what a click runs.
            _loginButton.onClick.AddListener(() => { data.OnClickLoginButton(); } );

            _usernameLabel.text = data.Username;
        }
    }
}
