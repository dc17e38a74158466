/*
 * POSTs to deleteAppInventory/<appName> with no body; only the status code matters.
 */
using System.Net.Http;

namespace Pritatro.Common.Communication
{
    public class HttpRemoveApp : HttpMessageBase
    {
        public HttpRemoveApp(string appName) :
            base(HttpMethod.Post, HttpWrapperConstants.DeleteAppInventory + "/" + appName)
        {
        }
    }
}
