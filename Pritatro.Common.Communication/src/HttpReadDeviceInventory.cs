/*
 * GETs deviceInventory with a JSON Accept header and parses the reply, nested under a
 * deviceInventory key, into DeviceInventory. Parsing works from a raw buffer or from an
 * HttpResponseMessage.
 */
using System.Net.Http.Headers;
using System.Text;

namespace Pritatro.Common.Communication
{
    public class HttpReadDeviceInventory : HttpMessageBase
    {
        public DeviceInventory ResponseData { get; set; }

        public HttpReadDeviceInventory() :
             base(System.Net.Http.HttpMethod.Get, HttpWrapperConstants.DeviceInventory)
        {
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.Json));
        }

        public override void DecodeReplyMessage(byte[] replyBuffer, int offset, int length)
        {
            base.DecodeReplyMessage(replyBuffer, offset, length);

            // Reads _myReplyBuffer from index 0 because the base method copied the slice there.
            var retVal = Encoding.UTF8.GetString(_myReplyBuffer, 0, length);
            ResponseData = JSONHelper.Parse<DeviceInventory>(retVal);
        }

        public override void HandleResponse(System.Net.Http.HttpResponseMessage response)
        {
            // The status is checked first, so a failed request throws before the body is read or
            // parsed.
            base.HandleResponse(response);

            var result = response.Content.ReadAsStringAsync().Result;
            ResponseData = JSONHelper.Parse<DeviceInventory>(result);
        }
    }
}
