/*
 * Checks IsNameResolveable against accounts on this machine: a plain name and a name with this
 * machine's name as prefix resolve, while a random name and a name under another domain prefix do
 * not, assuming the machine has a local account named root.
 */
using System;
using Xunit;

namespace AzMan.Tests
{
    public class AzNameResolverTests
    {
        [Fact]
        public void AccountOfThisMachineResolves_UnknownDoesNot()
        {
            Assert.True(AzNameResolver.IsNameResolveable("root"));
            Assert.True(AzNameResolver.IsNameResolveable(Environment.MachineName + "\\root"));
            Assert.False(AzNameResolver.IsNameResolveable("no-such-account-" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            Assert.False(AzNameResolver.IsNameResolveable("OTHERDOMAIN\\root"));
        }
    }
}
