using System.Runtime.Serialization;
using Pritatro.CommonCPS.Server.CommonDBConstants;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// One task of a job.
    /// </summary>
    [DataContract]
    public class TaskSummary
    {
        [DataMember]
        public TaskType TaskType { get; set; }
    }
}
