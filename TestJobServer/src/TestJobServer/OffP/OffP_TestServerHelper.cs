/*
 * Defines the folder paths and file extensions used for OffP test data. Some are fixed relative
 * paths under TestDatas. Others are built from type names or from EnvironmentHelper.ProxyFolder.
 */
using Pritatro.CommonCPS.Server.EntityModel;
using Pritatro.CommonCPS.Server.EntityModel.CallBacks;
using Pritatro.Executor.CommonUtility;

namespace TestJobServer.OffP
{
    public class OffP_TestServerHelper
    {
        public const string OffP_TestData_Resource_Folder = @"TestRS\OffP\";
        public static readonly string OffP_TestData_WorkSpace_Folder = System.IO.Path.Combine("TestDatas", "OffP");
        /// <summary>
        /// The extension is a dot plus the type's simple name, giving ".JobStatusUpdateResult";
        /// ClientEventInfo's extension is built the same way.
        /// </summary>
        public static string OffP_Ext_JobStatusUpdateResult = "." + typeof(JobStatusUpdateResult).Name;
        public static string OffP_Ext_ClientEventInfo = "." + typeof(ClientEventInfo).Name;
        public static string OfflineFlagFile = System.IO.Path.Combine(OffP_TestData_WorkSpace_Folder, "OfflineFlagFile.Flag");

        public static string DP_Folder
        {
            get { return EnvironmentHelper.ProxyFolder; }
        }
        public static string DP_Storage_Folder
        {
            // This is recomputed on every get, so it follows any change to ProxyFolder.
            get { return System.IO.Path.Combine(EnvironmentHelper.ProxyFolder, "storage"); }
        }

    }
}
