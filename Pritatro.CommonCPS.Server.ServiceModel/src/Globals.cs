using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Threading;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    public static class Globals
    {
        public static ServerIdentity ServerIdentity;

        public static byte[] DatabaseEncryptionValue;

        static ServerInfo serverInfo = null;

        public static ServerInfo ServerInfo
        {
            get
            {
                return serverInfo;
            }
            set
            {
                serverInfo = value;
            }
        }

        static object g_WriteLockObject = new object();
        /// <summary>
        /// Only a getter is exposed, so every caller locks on the same object for the whole process
        /// lifetime.
        /// </summary>
        public static object G_WriteLockObject
        {
            get
            {
                return g_WriteLockObject;
            }
        }

        /// <summary>
        /// this is user to filter all units other than those who are programmed as jobs 
        /// and the updation of job results
        /// also the modification by bomgar engineer will not be disabled
        /// </summary>
        public static bool JobModeFilterOn
        {
            get; set;
        }

        /// <summary>
        /// An AutoResetEvent lets one waiting thread through per Set and then resets itself.
        /// </summary>
        public static AutoResetEvent RWJbcSyncSignal
        {
            get; set;
        }

        public static double DBSizeWarningLevelPercentage;
        public static double DBSizeCriticalLevelPercentage;

        /// <summary>
        /// Starts at INFO until something assigns a different level.
        /// </summary>
        public static DatabaseSpaceLevel CurrentDBSizeLevel = DatabaseSpaceLevel.INFO;

        public static AesManaged AESManaged;
    }
}
