using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel.CallBacks
{
    /// <summary>
    /// One event to a client and the jobs it is about.
    /// </summary>
    [DataContract]
    public class ClientEventEntry
    {
        public ClientEventEntry(ClientEventType eventType, List<JobSummary> jobSummaries)
        {
            EventType = eventType;
            JobSummaries = jobSummaries;
        }

        [DataMember]
        public ClientEventType EventType { get; private set; }

        [DataMember]
        public List<JobSummary> JobSummaries { get; private set; }
    }
}
