/*
 * Sends a bodiless POST to certificate/uninstallAllCACerts; success is judged only by the status
 * code.
 */
using System.Net.Http;

namespace Pritatro.Common.Communication
{
    public class HttpUninstallAllCert : HttpMessageBase
    {
        public HttpUninstallAllCert() :
             base(HttpMethod.Post, HttpWrapperConstants.UninstallAllCA)
        {
        }
    }
}
