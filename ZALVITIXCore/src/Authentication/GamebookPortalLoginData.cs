/*
 * Serializable holder for the portal target URL, user name and password, which
 * DebugGamebookEpisodes fills in and passes to LoginController.Login.
 */
using System;

namespace ZALVITIX.Core.Authentication
{
    [Serializable]
    public class GamebookPortalLoginData
    {
        public string TargetUrl;
        public string Username;
        public string Password;

        public GamebookPortalLoginData()
        {}
    }
}
