/*
 * POSTs the JSON of a TerminateSession to terminateSession as a UTF-8 text/plain body. The
 * TerminateSession wraps a ReasonClass built from code and msg.
 */
using System.Net.Http;
using System.Text;

namespace Pritatro.Common.Communication
{
    public class HttpTerminateSession : HttpMessageBase
    {
        public HttpTerminateSession(int code, string msg) :
             base(HttpMethod.Post, HttpWrapperConstants.TerminateSession)
        {
            var reason = new ReasonClass(code, msg);
            var term = new TerminateSession(reason);
            var termString = JSONHelper.ToString(term);

            HttpContent content = new StringContent(termString, Encoding.UTF8);
            RequestMessage.Content = content;
        }
    }
}
