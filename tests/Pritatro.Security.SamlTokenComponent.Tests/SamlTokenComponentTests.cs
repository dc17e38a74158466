/*
 * Reads configuration sections through ConfigurationManager, which hands them to the tokenIssuers
 * section handler. The configuration is expected to hold a "tokenIssuers" section with two issuers
 * and a "noTokenIssuers" section without any. The file also checks how CurrentUserType maps a user
 * type name to a client type string.
 */
using System.Collections.Generic;
using System.Configuration;
using Pritatro.Common.CustomException;
using Pritatro.Security.SamlTokenComponent;
using Xunit;

namespace Pritatro.Security.SamlTokenComponent.Tests
{
    public class TokenIssuerConfigSectionHandlerTests
    {
        [Fact]
        public void GetSection_GivesTheIssuersInOrder()
        {
            // The handler is expected to return a List of TokenIssuerInfo in configuration order,
            // each entry with its address, binding, binding configuration and authentication
            // method.
            var issuers = (List<TokenIssuerInfo>)ConfigurationManager.GetSection("tokenIssuers");

            Assert.Equal(2, issuers.Count);
            Assert.Equal("https://sts1/issue", issuers[0].address);
            Assert.Equal("ws2007HttpBinding", issuers[0].binding);
            Assert.Equal("first", issuers[0].bindingConfiguration);
            Assert.Equal("Windows", issuers[0].authenticationMethod);
            Assert.Equal("https://sts2/issue", issuers[1].address);
            Assert.Equal("Certificate", issuers[1].authenticationMethod);
        }

        [Fact]
        public void GetSection_WithoutTokenIssuer_Throws()
        {
            // The .NET Framework wraps a handler's exception in ConfigurationErrorsException; Mono does not.
            var error = Record.Exception(() => ConfigurationManager.GetSection("noTokenIssuers"));
            // Record.Exception returns null if nothing is thrown, and IsType then fails on it.
            Assert.IsType<CommonException>(error is ConfigurationErrorsException ? error.InnerException : error);
        }
    }

    public class CurrentUserTypeTests
    {
        [Fact]
        public void GetClientType_MapsContainedIdentifierToClientType()
        {
            // The identifier may stand anywhere in the name: after "user", before "-1", or alone.
            // CPS maps to RMC, PROXY to DP, and RMSERVERUTILITY to RMServerUtility.
            Assert.Equal("RMC", CurrentUserType.GetClientTypeFromCurrentUserTypeName("user" + CurrentUserType.CPS));
            Assert.Equal("DP", CurrentUserType.GetClientTypeFromCurrentUserTypeName(CurrentUserType.PROXY + "-1"));
            Assert.Equal("RMServerUtility", CurrentUserType.GetClientTypeFromCurrentUserTypeName(CurrentUserType.RMSERVERUTILITY));
        }

        [Fact]
        public void GetClientType_DbServerOrUnknown_IsNull()
        {
            // A DBSERVER name is expected to map to no client type, just like an unrecognised
            // name.
            Assert.Null(CurrentUserType.GetClientTypeFromCurrentUserTypeName(CurrentUserType.DBSERVER));
            Assert.Null(CurrentUserType.GetClientTypeFromCurrentUserTypeName("someone"));
        }
    }
}
