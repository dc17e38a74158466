/*
 * Base for the HTTP request classes. A constructor builds the HttpRequestMessage from a method and
 * a path, and subclasses then set headers and content. After sending, HandleResponse stores the
 * reply and throws CommonException on a non-2xx status. Subclasses that parse a body call
 * base.HandleResponse first, so a failed status is raised before any parsing. DecodeReplyMessage
 * is the separate raw-buffer route.
 */
using Pritatro.Common.CustomException;
using System;
using System.Net;
using System.Net.Http;

namespace Pritatro.Common.Communication
{
    public class HttpMessageBase : BaseMessage
    {
        public HttpRequestMessage RequestMessage { get; private set; }

        public HttpResponseMessage ResponseMessage { get; private set; }

        /// <summary>
        /// Dereferences ResponseMessage, so it can be read only after HandleResponse has stored a
        /// response; before that ResponseMessage is null.
        /// </summary>
        public HttpStatusCode ResultCode
        {
            get { return ResponseMessage.StatusCode; }
        }

        protected HttpMessageBase(HttpMethod method, Uri relativePath)
        {
            RequestMessage = new HttpRequestMessage(method, relativePath);
        }

        /// <summary>
        /// This constructor takes an complete URI or a relative URI.
        /// </summary>
        protected HttpMessageBase(HttpMethod method, string relativePath)
        {
            RequestMessage = new HttpRequestMessage(method, relativePath);
        }

        /// <summary>
        /// Copies the reply slice into a new buffer starting at index 0, e.g. offset 4 and length
        /// 10 copy replyBuffer[4..13] into a 10-byte array.
        /// </summary>
        public override void DecodeReplyMessage(byte[] replyBuffer, int offset, int length)
        {
            _myReplyBuffer = new byte[length];
            Array.Copy(replyBuffer, offset, _myReplyBuffer, 0, length);
        }

        public virtual void HandleResponse(HttpResponseMessage response)
        {
            ResponseMessage = response;
            HandleResponseStatusCode(response);
        }

        /// <summary>
        /// Any status outside 200–299 throws with the numeric code in the message, e.g. 404 gives
        /// "Unexpected HTTP response status code: 404". It is virtual so subclasses can map
        /// specific codes first.
        /// </summary>
        protected virtual void HandleResponseStatusCode(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new CommonException(CommonErrorCode.TcRespInvalidRespMessage,
                    "Unexpected HTTP response status code: " + ((int)response.StatusCode));
            }
        }
    }
}
