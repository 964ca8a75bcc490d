/*
 * Hands back the URL fixed at construction, null included, in an already resolved promise.
 */
using RSG;

namespace ZALVITIX.Core.IO
{
    public class DefaultUrlResolver : IUrlResolver
    {
        private readonly string _url;

        public DefaultUrlResolver(string url)
        {
            _url = url;
        }

        public IPromise<string> ResolveUrlAsync()
        {
            return Promise<string>.Resolved(_url);
        }
    }
}
