using System;
using System.Net.Http;
using System.Threading;

namespace Pritatro.Common.Communication.CommonInterface
{
    /// <summary>
    /// Sends HTTP messages to one device, whose base address is given at construction.
    /// </summary>
    public class HttpMessageExecutor : IMessageExecutor
    {
        private readonly HttpClient m_Client;

        /// <summary>
        /// The messages carry paths relative to baseAddress; a missing trailing slash is added so
        /// the last segment of the base address is kept.
        /// </summary>
        public HttpMessageExecutor(Uri baseAddress)
        {
            var address = baseAddress.AbsoluteUri;
            if (!address.EndsWith("/"))
            {
                address += "/";
            }
            // Each message has its own ReadTimeout, so the client-wide timeout is off.
            m_Client = new HttpClient() { BaseAddress = new Uri(address), Timeout = Timeout.InfiniteTimeSpan };
        }

        /// <summary>
        /// Sends the request, waiting at most the message's ReadTimeout, and hands the response
        /// to the message, which throws on a failed status. The request (with its content's file)
        /// and the response are disposed once the message has read the response.
        /// </summary>
        public void SendAndReceiveMessage(HttpMessageBase msg)
        {
            using (var cancel = new CancellationTokenSource(msg.ReadTimeout))
            using (msg.RequestMessage)
            using (var response = m_Client.SendAsync(msg.RequestMessage, cancel.Token).GetAwaiter().GetResult())
            {
                msg.HandleResponse(response);
            }
        }
    }
}
