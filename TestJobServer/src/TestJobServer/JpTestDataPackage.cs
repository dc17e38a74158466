using System.Runtime.Serialization;
using Pritatro.Common.CruncherModel;

namespace TestJobServer
{
    /// <summary>
    /// A JP test file: an input job, or the result written back for it.
    /// </summary>
    [DataContract]
    public class JpTestDataPackage
    {
        [DataMember]
        public JPJobData Input { get; set; }

        [DataMember]
        public JPJobData Output { get; set; }
    }
}
