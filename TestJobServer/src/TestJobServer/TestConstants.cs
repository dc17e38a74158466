using Pritatro.CommonCPS.Server.EntityModel;

namespace TestJobServer
{
    /// <summary>
    /// Name parts of the test data files.
    /// </summary>
    public static class TestConstants
    {
        public static readonly string JobSummary_Ext = "." + typeof(JobSummary).Name;
        public const string OffP_Ext_Canceled = ".Canceled";
        public const string OffP_Ext_LastPBA = ".LastPBA";
    }
}
