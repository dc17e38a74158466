using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// A radio known to the server.
    /// </summary>
    [DataContract]
    public class Radio
    {
        [DataMember]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The job added last to this radio, null when it never had one.
        /// </summary>
        public Job LastJob { get; set; }
    }
}
