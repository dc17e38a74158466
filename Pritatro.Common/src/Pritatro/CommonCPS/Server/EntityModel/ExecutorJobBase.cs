using System;
using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// A job an executor locks, starts or rolls back.
    /// </summary>
    [DataContract]
    public class ExecutorJobBase
    {
        [DataMember]
        public Guid JobUuid { get; set; }
    }
}
