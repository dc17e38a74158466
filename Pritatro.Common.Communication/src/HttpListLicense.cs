/*
 * Requests licenseInventory as JSON and fills ResponseData with a LicenseInventory. It parses
 * either a raw reply buffer through DecodeReplyMessage or a status-checked HttpResponseMessage
 * through HandleResponse.
 */
using System.Net.Http.Headers;
using System.Text;

namespace Pritatro.Common.Communication
{
    public class HttpListLicense : HttpMessageBase
    {
        public LicenseInventory ResponseData { get; set; }

        public HttpListLicense() : base(System.Net.Http.HttpMethod.Get, HttpWrapperConstants.LicenseInventory)
        {
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.Json));
        }

        public override void DecodeReplyMessage(byte[] replyBuffer, int offset, int length)
        {
            base.DecodeReplyMessage(replyBuffer, offset, length);

            // Reads _myReplyBuffer from index 0 with the same length, matching the base copy that
            // stripped the offset.
            var retVal = Encoding.UTF8.GetString(_myReplyBuffer, 0, length);
            ResponseData = JSONHelper.Parse<LicenseInventory>(retVal);
        }

        public override void HandleResponse(System.Net.Http.HttpResponseMessage response)
        {
            base.HandleResponse(response);
            var retVal = response.Content.ReadAsStringAsync().Result;
            ResponseData = JSONHelper.Parse<LicenseInventory>(retVal);
        }
    }
}
