/*
 * Gates an operation on the caller's client type. The three flags choose which of DP, JP and RMC
 * may proceed: an allowed type returns silently, and any other type throws a CommonException. Each
 * single-type helper sets exactly one flag.
 */
using Pritatro.Common.CustomException;
using Pritatro.CommonCPS.Server.CommonDBConstants;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    public class ClientTypeHelper
    {
        public static void AssertClientType(bool canDP, bool canJP, bool canRMC, ClientType clientType)
        {
            if (clientType == ClientType.DP && canDP)
            {
                return;
            }

            if (clientType == ClientType.JP && canJP)
            {
                return;
            }

            if (clientType == ClientType.RMC && canRMC)
            {
                return;
            }

            // Reached by any type whose flag is false, and by any value other than DP, JP or RMC.
            // For example, RMC with canRMC false throws here.
            throw new CommonException(CommonErrorCode.CLIENT_TYPE_HELPER_CLIENT_TYPE_NOT_ALLOWED, clientType + " type client not allowed to do the operation");
        }

        public static void AssertClientIsDP(ClientType clientType)
        {
            AssertClientType(true, false, false, clientType);
        }

        public static void AssertIsClientJP(ClientType clientType)
        {
            AssertClientType(false, true, false, clientType);
        }

        public static void AssertIsClientRMC(ClientType clientType)
        {
            AssertClientType(false, false, true, clientType);
        }
    }
}
