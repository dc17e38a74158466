/*
 * POSTs the password to the password path as the raw request body, UTF-8 text/plain and not
 * wrapped in JSON. It expects the device inventory back as JSON.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Pritatro.Common.Communication
{
    public class HttpPasswordAuthenticate : HttpMessageBase
    {
        public DeviceInventory ResponseData { get; set; }

        public HttpPasswordAuthenticate(string password):
             base(HttpMethod.Post, HttpWrapperConstants.Password)
        {
            HttpContent content = new StringContent(password, Encoding.UTF8);
            RequestMessage.Content = content;

            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.Json));
        }

        /// <summary>
        /// This is the raw-buffer route. It decodes the copied slice from index 0 and parses it
        /// exactly as HandleResponse does.
        /// </summary>
        public override void DecodeReplyMessage(byte[] replyBuffer, int offset, int length)
        {
            base.DecodeReplyMessage(replyBuffer, offset, length);

            var retVal = Encoding.UTF8.GetString(_myReplyBuffer, 0, length);
            ResponseData = JSONHelper.Parse<DeviceInventory>(retVal);
        }

        /// <summary>
        /// The status is checked before the body is read, so a rejected password throws
        /// CommonException rather than yielding an inventory.
        /// </summary>
        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);

            var result = response.Content.ReadAsStringAsync().Result;
            ResponseData = JSONHelper.Parse<DeviceInventory>(result);
        }
    }
}
