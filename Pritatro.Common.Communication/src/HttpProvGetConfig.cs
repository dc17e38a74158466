/*
 * Fetches one config file with GET, selected by a FileTag query parameter. The body is stored as
 * raw bytes in ConfigFileData after the status check.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pritatro.Common.Communication
{
    public class HttpProvGetConfig : HttpMessageBase
    {
        public byte[] ConfigFileData;

        public HttpProvGetConfig(string fileTag) :
             base(System.Net.Http.HttpMethod.Get, HttpWrapperConstants.ProvConfig)
        {
            RequestMessage.Headers.Accept.Clear();
            RequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpWrapperContentTypes.OctetStream));
            // Escapes the tag so reserved characters survive, e.g. "a b&c" gives
            // config?FileTag=a%20b%26c. A null tag throws ArgumentNullException.
            var encodedTag = Uri.EscapeDataString(fileTag);
            var query = "?FileTag=" + encodedTag;
            // Appends the query to the relative path, which stays relative to the base address.
            var newUri = RequestMessage.RequestUri.OriginalString + query;
            RequestMessage.RequestUri = new Uri(newUri, UriKind.Relative);
        }

        public override void HandleResponse(HttpResponseMessage response)
        {
            base.HandleResponse(response);

            // Stays null until a successful response has been handled.
            ConfigFileData = response.Content.ReadAsByteArrayAsync().Result;
        }
    }
}
