using Pritatro.CommonCPS.Server.CommonDBConstants;

namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// A job of a radio.
    /// </summary>
    public class Job
    {
        public JobStatus JobStatus { get; set; }
    }
}
