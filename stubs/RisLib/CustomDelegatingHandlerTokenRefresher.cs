// Stand-in for the sign-in service's token refresher, which is not rebuilt: it passes each
// request on unchanged.
using System.Net.Http;

namespace AuthServer.Proxy
{
    public class CustomDelegatingHandlerTokenRefresher : DelegatingHandler
    {
        public CustomDelegatingHandlerTokenRefresher(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }
    }
}
