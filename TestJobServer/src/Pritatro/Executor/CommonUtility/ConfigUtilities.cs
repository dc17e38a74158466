namespace Pritatro.Executor.CommonUtility
{
    public static class ConfigUtilities
    {
        /// <summary>
        /// Whether a job of one connection method may run over the requested one; both are
        /// ConnectionMethod values.
        /// </summary>
        public static bool IsConnTypeComptible(int jobConnMethod, int connMethod)
        {
            return jobConnMethod == connMethod;
        }
    }
}
