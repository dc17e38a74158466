/*
 * POSTs a manifest file, sent as application/xml, to fileCollection. The JSON reply is parsed into
 * FileCollection, whose UELog carries the returned file name.
 */
using Pritatro.Common.CustomException;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpUploadFileCollection : HttpMessageBase
    {
        public FileCollection ResponseData { get; set; }
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public HttpUploadFileCollection(string manifestFileName) :
             base(HttpMethod.Post, HttpWrapperConstants.FileCollection)
        {
            // Set before the file check, so it applies to every request this constructor
            // completes.
            ReadTimeout = 30 * 60 * 1000; // 30 minutes 

            if (File.Exists(manifestFileName))
            {
                var content = new StreamContent(new FileStream(manifestFileName, FileMode.Open, FileAccess.Read));
                content.Headers.ContentType = new MediaTypeHeaderValue(HttpWrapperContentTypes.Xml);
                RequestMessage.Content = content;
            }
            else
            {
                throw new CommonException(CommonErrorCode.InvalidArgument, string.Format("{0} not exist", manifestFileName));
            }
        }

        /// <summary>
        /// Unlike HttpPackageProvisioning, this passes an empty body straight to the JSON parser,
        /// which throws SerializationException instead of yielding null.
        /// </summary>
        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);
            var retVal = response.Content.ReadAsStringAsync().Result;
            ResponseData = JSONHelper.Parse<FileCollection>(retVal);
        }
    }
}
