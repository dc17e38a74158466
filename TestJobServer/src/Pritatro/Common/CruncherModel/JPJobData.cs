using System.Runtime.Serialization;
using Pritatro.CommonCPS.Server.CommonDBConstants;

namespace Pritatro.Common.CruncherModel
{
    /// <summary>
    /// A JP (cruncher) job; as a result it comes back with its status set. An empty one, without
    /// JPData, means no job.
    /// </summary>
    [DataContract]
    public class JPJobData
    {
        [DataMember]
        public JobType JobType { get; set; }

        [DataMember]
        public JPData JPData { get; set; }

        [DataMember]
        public JobStatus JobStatus { get; set; }
    }
}
