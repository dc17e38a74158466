/*
 * POSTs a license file to licenseInventory, the same path HttpListLicense reads with GET,
 * streaming it as application/octet-stream.
 */
using Pritatro.Common.CustomException;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpUpdateLicense : HttpMessageBase
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public HttpUpdateLicense(string licFullName):
             base(HttpMethod.Post, HttpWrapperConstants.LicenseInventory)
        {
            // A missing file throws CommonException InvalidArgument during construction, so no
            // request is built without content.
            if (File.Exists(licFullName))
            {
                var content = new StreamContent(new FileStream(licFullName, FileMode.Open, FileAccess.Read));
                content.Headers.ContentType = new MediaTypeHeaderValue(HttpWrapperContentTypes.OctetStream);
                RequestMessage.Content = content;
            }
            else
            {
                throw new CommonException(CommonErrorCode.InvalidArgument, string.Format("{0} not exist", licFullName));
            }
        }
    }
}
