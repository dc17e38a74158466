namespace AzMan
{
    using System.Configuration.Provider;
    using System.Linq;

    /// <summary>
    /// AzMan definitions class
    /// </summary>
    public class AzDefinitions
    {
        /* Store Names */
        public const string RMApplication = "RM Authorization Manager";
        /// <summary>
        /// Used internally as a starting seed value; it is not read in this file.
        /// </summary>
        internal const int InitialRIDSeed = 28;

        /* Permission Names */
        public const string UploadSystemKey = "Allow upload of System Key to Server"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_UploadSystemKey_permission
        /* Machine Role Names */
        public const string AllMachines = "AllMachines"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_AllMachines_role
        public const string DP = "DP"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_DP_role
        public const string JP = "JP"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_JP_role
        public const string RMC = "RMC"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_RMC_role
        public const string JobServer = "JobServer"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_JobServer_role
        public const string RMServer = "RMServer";  // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_RMServer_role

        /* Admin Role Names */
        public const string AllUsers = "AllUsers"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_AllUsers_role
        public const string RMAdministrator = "RM Administrator"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_RMAdministrator_role
        public const string RMClientUser = "RM Client User"; // Do not remove this line or Pritatro.CommonCPS.ResourceRepository.Resources.AzDefinitions_RMClientUser_role

        /// <summary>
        /// Returns true only for the six machine role names, compared exactly and case-sensitively;
        /// any other name, including null, counts as an ordinary role.
        /// </summary>
        public static bool IsMachineRole(string roleName)
        {
            return new string[] { AllMachines, DP, JP, RMC, JobServer, RMServer }.Contains(roleName);
        }
    }
}
