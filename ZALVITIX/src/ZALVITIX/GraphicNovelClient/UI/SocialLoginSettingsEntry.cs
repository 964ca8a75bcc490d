/*
 * Data for one social login row in settings: title, user name, texts for the logged-in and
 * logged-out states, the flag that chooses between them, an icon kind, and the login button
 * callback.
 */
using System;
using ZALVITIX.Mobile;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class SocialLoginSettingsEntry
    {
        public enum IconType
        {
            GooglePlay,
            Facebook
        }

        public string Title { get; set; }
        public string Username { get; set; }
        public string LoggedInText { get; set; }
        public string LoggedOutText { get; set; }
        public bool IsLoggedIn { get; set; }
        public IconType Icon { get; set; }
        public Action OnClickLoginButton { get; set; }    
    }
}
