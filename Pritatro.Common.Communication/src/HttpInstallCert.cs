/*
 * Uploads a certificate file by POST to certificate/installCACert/<name>, streaming it as
 * application/octet-stream.
 */
using Pritatro.Common.CustomException;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpInstallCert : HttpMessageBase
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public HttpInstallCert(string certFullName, string name) :
            base(HttpMethod.Post, HttpWrapperConstants.InstallCA + "/" + name)
        {
            // A missing file throws CommonException InvalidArgument from the constructor, so the
            // object is never created without a body.
            var file = new FileInfo(certFullName);

            if (file.Exists)
            {
                // StreamContent takes over the read-only stream and disposes it together with the
                // content.
                var content = new StreamContent(new FileStream(certFullName, FileMode.Open, FileAccess.Read));
                content.Headers.ContentType = new MediaTypeHeaderValue(HttpWrapperContentTypes.OctetStream);
                RequestMessage.Content = content;
            }
            else
            {
                throw new CommonException(CommonErrorCode.InvalidArgument, string.Format("{0} not exist", certFullName));
            }
        }
    }
}
