using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// Answer to a device query: the device, whether the server manages it and its job, if any.
    /// </summary>
    [DataContract]
    public class DPJobQueryResult
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public bool IsManagedRadio { get; set; }

        [DataMember]
        public JobSummary JobSummary { get; set; }
    }
}
