/*
 * Tests PWVAPI.GetProperty against a temporary vault folder that each test builds and points
 * PWVAULT_HOME at, and that Dispose removes afterwards.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PasswordVaultAPI;
using Xunit;

namespace PasswordVaultAPI.Tests
{
    // All cases set PWVAULT_HOME, a process-wide variable, so they stay in one class and run one by one.
    public class PWVAPITests : IDisposable
    {
        /// <summary>
        /// These are the bytes the tests expect back whenever a value cannot be read.
        /// </summary>
        private static readonly byte[] NotObtained = Encoding.ASCII.GetBytes("1000");
        private readonly string _home;

        public PWVAPITests()
        {
            _home = Path.Combine(Path.GetTempPath(), "pwvault-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_home);
            // Each line holds a group, a property and a value separated by tabs; the value
            // contains a space to show it is read whole.
            File.WriteAllText(Path.Combine(_home, "pwvault.txt"),
                "RMServer\tDbPassword\tS3cret pass\nJobServer\tDbPassword\tother\n");
            Environment.SetEnvironmentVariable("PWVAULT_HOME", _home);
        }

        public void Dispose()
        {
            // The variable is cleared first so later code in the process does not find a deleted
            // folder.
            Environment.SetEnvironmentVariable("PWVAULT_HOME", null);
            Directory.Delete(_home, true);
        }

        [Fact]
        public void GetProperty_ReturnsTheSha512OfTheAsciiValue()
        {
            // The call returns the SHA-512 hash of the ASCII bytes of the stored value, not the
            // value itself.
            byte[] expected = new SHA512Managed().ComputeHash(Encoding.ASCII.GetBytes("S3cret pass"));

            Assert.Equal(expected, PWVAPI.GetProperty("RMServer", "DbPassword"));
        }

        [Fact]
        public void GetProperty_MissingPropertyOrGroupGives1000()
        {
            Assert.Equal(NotObtained, PWVAPI.GetProperty("RMServer", "AdminPassword"));
            // A known property in an unknown group fails the same way as an unknown property in a
            // known group.
            Assert.Equal(NotObtained, PWVAPI.GetProperty("DP", "DbPassword"));
        }

        [Fact]
        public void GetProperty_UnsetPwvaultHomeGives1000()
        {
            Environment.SetEnvironmentVariable("PWVAULT_HOME", null);

            Assert.Equal(NotObtained, PWVAPI.GetProperty("RMServer", "DbPassword"));
        }
    }
}
