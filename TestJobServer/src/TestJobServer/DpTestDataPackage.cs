using System;
using System.Runtime.Serialization;
using Pritatro.CommonCPS.Server.EntityModel;

namespace TestJobServer
{
    /// <summary>
    /// A DP test file: the job, the server's answer to its start, the radio's last PBA and the
    /// expected result. The other members are read from these four.
    /// </summary>
    [DataContract]
    public class DpTestDataPackage
    {
        [DataMember]
        public JobSummary JobSummary { get; set; }

        [DataMember]
        public JobStatusUpdateResult JobStatusUpdateResult { get; set; }

        [DataMember]
        public byte[] XPbaData { get; set; }

        [DataMember]
        public UpdateDPJobData UpdateDPJobData { get; set; }

        public string SerialNumber
        {
            get { return JobSummary.SerialNumber; }
        }

        public Guid JobUuid
        {
            get { return JobSummary.JobUuid; }
        }

        public Guid PbaUuid
        {
            get { return JobSummary.PbaUuid; }
        }

        /// <summary>
        /// All four parts are there and the result is for the same job.
        /// </summary>
        public bool IsDataIntact
        {
            get
            {
                return JobSummary != null && JobStatusUpdateResult != null && XPbaData != null
                    && UpdateDPJobData != null && UpdateDPJobData.JobUuid == JobSummary.JobUuid;
            }
        }
    }
}
