/*
 * Data-contract message for ending a session: TerminateSession wraps a ReasonClass that holds a
 * numeric code and a text message.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Pritatro.Common.Communication
{
    [DataContract]
    public class TerminateSession
    {
        /// <summary>
        /// With no Name set, this is serialized under its property name, so code and message nest
        /// under terminateSession.
        /// </summary>
        [DataMember]
        public ReasonClass terminateSession {get; set;}

        public TerminateSession(ReasonClass reason)
        {
            this.terminateSession = reason;
        }
    }


    [DataContract]
    public class ReasonClass
    {
        [DataMember]
        public int code {get; set;}
        [DataMember]
        public string message {get;set;}

        public ReasonClass(int c, string msg)
        {
            this.code = c;
            this.message = msg;
        }
    }
}
