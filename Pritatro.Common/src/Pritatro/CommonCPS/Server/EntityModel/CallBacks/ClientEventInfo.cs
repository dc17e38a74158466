using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel.CallBacks
{
    /// <summary>
    /// Events the server sends to a client in one call.
    /// </summary>
    [DataContract]
    public class ClientEventInfo
    {
        [DataMember]
        public List<ClientEventEntry> EventEntries { get; set; }
    }
}
