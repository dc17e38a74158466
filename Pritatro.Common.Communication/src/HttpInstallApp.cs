/*
 * Uploads an app package file by POST to appInventory/<name>, streaming it as
 * application/octet-stream.
 */
using Pritatro.Common.CustomException;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpInstallApp : HttpMessageBase
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public HttpInstallApp(string appFullName, string name): 
            base(HttpMethod.Post, HttpWrapperConstants.AppInventory + "/" + name)
        {
            // The existence check runs first, so a bad path fails during construction with
            // CommonException InvalidArgument, before any request exists to send.
            var file = new FileInfo(appFullName);
            
            if (file.Exists)
            {
                // The file is opened read-only and handed to StreamContent, which disposes the
                // stream when the content is disposed.
                var content = new StreamContent(new FileStream(appFullName, FileMode.Open, FileAccess.Read));
                content.Headers.ContentType = new MediaTypeHeaderValue(HttpWrapperContentTypes.OctetStream);
                RequestMessage.Content = content;
            }
            else
            {
                throw new CommonException(CommonErrorCode.InvalidArgument, string.Format("{0} not exist", appFullName));
            }
        }
    }
}
