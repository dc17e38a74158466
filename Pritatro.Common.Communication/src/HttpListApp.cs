/*
 * GETs appInventory with a JSON Accept header and parses the reply into AppInventory. The reply
 * can arrive two ways: as a raw buffer through DecodeReplyMessage, or as an HttpResponseMessage
 * through HandleResponse after the status check.
 */
using System.Net.Http.Headers;
using System.Text;

namespace Pritatro.Common.Communication
{
    public class HttpListApp : HttpMessageBase
    {
        public AppInventory ResponseData { get; set; }

        public HttpListApp() : base(System.Net.Http.HttpMethod.Get, HttpWrapperConstants.AppInventory)
        {
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.Json));
        }

        public override void DecodeReplyMessage(byte[] replyBuffer, int offset, int length)
        {
            base.DecodeReplyMessage(replyBuffer, offset, length);

            // Decodes from index 0 because the base method copied the slice to the start of
            // _myReplyBuffer.
            var retVal = Encoding.UTF8.GetString(_myReplyBuffer, 0, length);
            ResponseData = JSONHelper.Parse<AppInventory>(retVal);
        }

        public override void HandleResponse(System.Net.Http.HttpResponseMessage response)
        {
            base.HandleResponse(response);
            // Runs only after base.HandleResponse accepted the status, so error bodies are never
            // parsed as an inventory.
            var retVal = response.Content.ReadAsStringAsync().Result;
            ResponseData = JSONHelper.Parse<AppInventory>(retVal);
        }
    }
}
