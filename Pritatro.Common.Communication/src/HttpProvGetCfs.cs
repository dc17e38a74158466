/*
 * Builds a GET for the hardware ID path that asks only for text, then stores the reply body in a
 * public field once the base handling has run.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    /// <summary>
    /// Reads the hardware ID as raw text; the body is stored unparsed.
    /// </summary>
    public class HttpProvGetCfs : HttpMessageBase
    {
        public string CFSHardwareID;
        public HttpProvGetCfs() :
             base(System.Net.Http.HttpMethod.Get, HttpWrapperConstants.ProvCFSHWID)
        {
            // Clearing first drops any Accept value set earlier, so only the two text types are
            // sent.
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.TextHtml));
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.TextPlain));
        }

        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);

            // Blocks on Result until the body is read; an empty body gives an empty string, not
            // null.
            CFSHardwareID = response.Content.ReadAsStringAsync().Result;
        }
    }
}
