namespace Pritatro.Common.CommonConfigFiles
{
    /// <summary>
    /// Settings of the executor process.
    /// </summary>
    public class AppConfiguration
    {
        public ServerHostType ServerHostType { get; set; }
    }
}
