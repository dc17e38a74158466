/*
 * GETs the serial path, accepting text/html or text/plain, and stores the body string unchanged in
 * SerialNumber after the status check.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpProvGetSerialNumber : HttpMessageBase
    {
        public string SerialNumber;
        public HttpProvGetSerialNumber()
            : base(System.Net.Http.HttpMethod.Get, HttpWrapperConstants.ProvSerialNumber)
        {
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.TextHtml));
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.TextPlain));
        }

        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);

            // Nothing is trimmed or parsed, so whitespace or markup in the body ends up in
            // SerialNumber.
            SerialNumber = response.Content.ReadAsStringAsync().Result;
        }
    }
}
