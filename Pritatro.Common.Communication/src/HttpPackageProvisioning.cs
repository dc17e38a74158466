/*
 * Uploads a provisioning package file by POST to packageFile and parses an optional FileCollection
 * JSON reply. The package is streamed as application/octet-stream. A missing file throws
 * CommonException InvalidArgument during construction.
 */
using Pritatro.Common.CustomException;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpPackageProvisioning : HttpMessageBase
    {
        public FileCollection ResponseData { get; set; }
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public HttpPackageProvisioning(string provisioningPackageFullName, bool? needReboot = null) :
             base(HttpMethod.Post, HttpWrapperConstants.PackageFile)
        {
            ReadTimeout = 60 * 60 * 1000; // 60 minutes (1 hour) 
            
            if (File.Exists(provisioningPackageFullName))
            {
                var content = new StreamContent(new FileStream(provisioningPackageFullName, FileMode.Open, FileAccess.Read));
                content.Headers.ContentType = new MediaTypeHeaderValue(HttpWrapperContentTypes.OctetStream);
                RequestMessage.Content = content;

                // Null and false both skip the header. Only true adds Connection: close, so the
                // connection is not kept for reuse after this exchange.
                if (needReboot ?? false)
                {
                    RequestMessage.Headers.ConnectionClose = true;
                }
            }
            else
            {
                throw new CommonException(CommonErrorCode.InvalidArgument, string.Format("{0} not exist", provisioningPackageFullName));
            }
        }

        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);
            var result = response.Content.ReadAsStringAsync().Result;
            // An empty body is accepted and leaves ResponseData null instead of reaching the JSON
            // parser, so callers must check for null.
            if (String.IsNullOrEmpty(result))
            {
                ResponseData = null;
            }
            else
            {
                ResponseData = JSONHelper.Parse<FileCollection>(result);
            }
        }
    }
}
