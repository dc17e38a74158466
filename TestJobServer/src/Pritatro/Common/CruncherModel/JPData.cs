using System.Runtime.Serialization;
using Pritatro.CommonCPS.Server.EntityModel;

namespace Pritatro.Common.CruncherModel
{
    /// <summary>
    /// What a JP job is about.
    /// </summary>
    [DataContract]
    public class JPData
    {
        [DataMember]
        public Radio Radio { get; set; }
    }
}
