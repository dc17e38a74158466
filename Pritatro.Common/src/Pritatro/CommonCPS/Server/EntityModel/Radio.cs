namespace Pritatro.CommonCPS.Server.EntityModel
{
    /// <summary>
    /// A radio known to the server.
    /// </summary>
    public class Radio
    {
        /// <summary>
        /// The job added last to this radio, null when it never had one.
        /// </summary>
        public Job LastJob { get; set; }
    }
}
