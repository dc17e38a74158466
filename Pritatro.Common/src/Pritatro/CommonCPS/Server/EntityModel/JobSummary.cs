using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Pritatro.CommonCPS.Server.CommonDBConstants;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// A DP job as the server hands it to an executor.
    /// </summary>
    [DataContract]
    public class JobSummary
    {
        [DataMember]
        public Guid JobUuid { get; set; }

        /// <summary>
        /// Serial number of the radio the job is for.
        /// </summary>
        [DataMember]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The radio's last PBA, as downloaded by DownloadLastPBA.
        /// </summary>
        [DataMember]
        public Guid PbaUuid { get; set; }

        /// <summary>
        /// A ConnectionMethod value.
        /// </summary>
        [DataMember]
        public int ConnectionMethod { get; set; }

        [DataMember]
        public JobStatus JobStatus { get; set; }

        [DataMember]
        public List<TaskSummary> Tasks { get; set; }
    }
}
