/*
 * Downloads file-collection data as raw bytes with GET, either from the collection path itself or
 * from one named file beneath it. Both constructors replace the Accept header with
 * application/octet-stream. HandleResponse checks the status before reading the whole body into
 * ResponseData.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpDownloadFileCollection : HttpMessageBase
    {
        public byte[] ResponseData { get; set; }
        public HttpDownloadFileCollection() :
             base(HttpMethod.Get, HttpWrapperConstants.FileCollection)
        {
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.OctetStream));
        }

        /// <summary>
        /// The file name is appended as a path segment, e.g. "log1.zip" targets
        /// fileCollection/log1.zip.
        /// </summary>
        public HttpDownloadFileCollection(string fileName):
            base(HttpMethod.Get, HttpWrapperConstants.FileCollection + "/" + fileName)
        {
            ReadTimeout = 30 * 60 * 1000; // 30 minutes

            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.OctetStream));
        }

        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);
            // Blocks until the entire body is buffered into one array.
            ResponseData = response.Content.ReadAsByteArrayAsync().Result;
        }
    }
}
