/*
 * Sends a bodiless POST to certificate/enableAllSystemCACerts; success is judged only by the
 * status code.
 */
using System.Net.Http;

namespace Pritatro.Common.Communication
{
    public class HttpEnableAllSysCert : HttpMessageBase
    {
        public HttpEnableAllSysCert() :
             base(HttpMethod.Post, HttpWrapperConstants.EnableAllSysCA)
        {
        }
    }
}
