/*
 * Streams a firmware image file to deviceFirmware by POST, sent as application/octet-stream.
 */
using Pritatro.Common.CustomException;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpUpdateFirmware : HttpMessageBase
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public HttpUpdateFirmware(string fwFullName):
             base(HttpMethod.Post, HttpWrapperConstants.DeviceFirmware)
        {
            ReadTimeout = 60 * 60 * 1000; // 60 minutes (1 hour)

            // The existence check runs before the stream is opened. A bad path therefore fails
            // here with CommonException InvalidArgument rather than when the request is sent.
            if (File.Exists(fwFullName))
            {
                // StreamContent disposes the read-only stream together with the content.
                var content = new StreamContent(new FileStream(fwFullName, FileMode.Open, FileAccess.Read));
                content.Headers.ContentType = new MediaTypeHeaderValue(HttpWrapperContentTypes.OctetStream);
                RequestMessage.Content = content;
            }
            else
            {
                throw new CommonException(CommonErrorCode.InvalidArgument, string.Format("{0} not exist", fwFullName));
            }
        }
    }
}
