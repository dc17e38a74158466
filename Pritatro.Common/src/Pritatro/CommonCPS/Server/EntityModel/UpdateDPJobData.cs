using System;
using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// Result of a DP job as the executor reports it.
    /// </summary>
    [DataContract]
    public class UpdateDPJobData
    {
        [DataMember]
        public Guid JobUuid { get; set; }
    }
}
