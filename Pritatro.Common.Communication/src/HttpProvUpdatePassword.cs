/*
 * PUTs the new password to updateuser as a form body; FormUrlEncodedContent encodes it, e.g. "a
 * b&c" is sent as password=a+b%26c.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace Pritatro.Common.Communication
{
    public class HttpProvUpdatePassword : HttpMessageBase
    {
        public HttpProvUpdatePassword(string password) :
             base(HttpMethod.Put, HttpWrapperConstants.ProvUser)
        {
            var keyValues = new List<KeyValuePair<string, string>>();
            keyValues.Add(new KeyValuePair<string, string>("password", password));

            var content = new FormUrlEncodedContent(keyValues);
            RequestMessage.Content = content;
        }
    }
}
