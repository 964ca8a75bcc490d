/*
 * Pairs a portal URL with a cookie string; both are set only in the constructor and can only be
 * read afterwards.
 */
namespace ZALVITIX.Core.Authentication
{
    public class GamebookPortalSession
    {
        public string Url { get; private set; }
        public string Cookie { get; private set; }

        public GamebookPortalSession(string url, string cookie)
        {
            Url = url;
            Cookie = cookie;
        }
    }
}
