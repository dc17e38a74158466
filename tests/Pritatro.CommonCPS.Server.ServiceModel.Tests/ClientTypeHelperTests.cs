/*
 * Checks that ClientTypeHelper's assertions return quietly for a permitted client type. For any
 * other type they must throw CommonException with CLIENT_TYPE_HELPER_CLIENT_TYPE_NOT_ALLOWED and a
 * message naming the rejected type.
 */
using Pritatro.Common.CustomException;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.ServiceModel;
using Xunit;

namespace Pritatro.CommonCPS.Server.ServiceModel.Tests
{
    public class ClientTypeHelperTests
    {
        [Fact]
        public void AllowedClientType_Passes()
        {
            // The test passes when neither call throws.
            ClientTypeHelper.AssertClientType(false, true, true, ClientType.RMC);
            ClientTypeHelper.AssertIsClientJP(ClientType.JP);
        }

        [Fact]
        public void OtherClientType_ThrowsNotAllowed()
        {
            var error = Assert.Throws<CommonException>(() => ClientTypeHelper.AssertClientIsDP(ClientType.JP));

            Assert.Equal(CommonErrorCode.CLIENT_TYPE_HELPER_CLIENT_TYPE_NOT_ALLOWED, error.ErrorCode);
            Assert.Equal("JP type client not allowed to do the operation", error.Message);
        }
    }
}
