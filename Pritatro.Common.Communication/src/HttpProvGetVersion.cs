/*
 * GETs version with a JSON Accept header and, after the status check, parses the body into
 * ProvVersion. Its case-sensitive keys such as TcVersion must match the reply.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpProvGetVersion : HttpMessageBase
    {
        /// <summary>
        /// Null until HandleResponse succeeds.
        /// </summary>
        public ProvVersion VersionData;
        public HttpProvGetVersion() :
             base(System.Net.Http.HttpMethod.Get, HttpWrapperConstants.ProvVersion)
        {
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.Json));
        }

        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);

            var retVal = response.Content.ReadAsStringAsync().Result;
            VersionData = JSONHelper.Parse<ProvVersion>(retVal);
        }
    }
}
