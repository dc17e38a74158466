using System.Runtime.Serialization;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// Answer of the server to a change of a job's status.
    /// </summary>
    [DataContract]
    public class JobStatusUpdateResult
    {
    }
}
