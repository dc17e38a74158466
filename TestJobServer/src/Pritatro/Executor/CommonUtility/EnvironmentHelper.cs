using System;

namespace Pritatro.Executor.CommonUtility
{
    public static class EnvironmentHelper
    {
        /// <summary>
        /// Local folder of the DP executor: the process's current directory.
        /// </summary>
        public static string ProxyFolder
        {
            get { return Environment.CurrentDirectory; }
        }
    }
}
