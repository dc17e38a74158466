/*
 * POSTs a factory-reset request whose body is the JSON {"factoryReset":{...}} holding a
 * ReasonClass built from code and msg. StringContent labels it text/plain with charset utf-8.
 */
using System.Net.Http;
using System.Text;

namespace Pritatro.Common.Communication
{

    public class HttpFactoryReset : HttpMessageBase
    {
        public HttpFactoryReset(int code, string msg) :
             base(HttpMethod.Post, HttpWrapperConstants.FactoryReset)
        {
            var reason = new ReasonClass(code, msg);
            var reset = new FactoryReset(reason);
            var resetString = JSONHelper.ToString(reset);

            HttpContent content = new StringContent(resetString, Encoding.UTF8);
            RequestMessage.Content = content;
        }
    }
}
