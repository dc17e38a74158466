/*
 * Tests provisioning messages and the JSON helpers. Each case puts values on the device provided
 * by RadioTestBase, sends a message through its Send, and checks either the typed reply or what
 * the device stored. The inputs carry characters that need escaping, or raw binary bytes, so the
 * checks show that they arrive unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pritatro.Common.Communication;
using Pritatro.Common.CustomException;
using Xunit;

// Mono's configuration system is not safe for threads on its first read of a section, which the
// serializers make; the test classes therefore run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pritatro.Common.Communication.Tests
{
    public class ConfigServiceMessageTests : RadioTestBase
    {
        [Fact]
        public void ProvGetConfig_GivesTheFileOfTheTag()
        {
            // The tag holds a space and an ampersand, which must survive being put into the
            // request.
            device.ConfigFiles["site a&b"] = new byte[] { 7, 8, 9 };

            var config = Send(new HttpProvGetConfig("site a&b"));

            Assert.Equal(new byte[] { 7, 8, 9 }, config.ConfigFileData);
        }

        [Fact]
        public void ProvUploadConfig_StoresEachFileUnderItsName()
        {
            // The second file holds a zero byte, CR LF and dashes, so the test shows that binary
            // content passes through unaltered.
            var files = new Dictionary<string, Stream>
            {
                { "system.xml", new MemoryStream(Encoding.UTF8.GetBytes("<config/>")) },
                { "keys.bin", new MemoryStream(new byte[] { 0, 13, 10, 45, 45 }) }
            };

            Send(new HttpProvUploadConfig(files));

            Assert.Equal("<config/>", Encoding.UTF8.GetString(device.ConfigFiles["system.xml"]));
            Assert.Equal(new byte[] { 0, 13, 10, 45, 45 }, device.ConfigFiles["keys.bin"]);
        }

        [Fact]
        public void ProvUploadConfig_RejectedFiles_ThrowsItsErrorCode()
        {
            // An empty file is rejected: the call throws with TcUpdateRejectedByTc and nothing is
            // stored on the device.
            var files = new Dictionary<string, Stream> { { "empty.xml", new MemoryStream() } };

            var error = Assert.Throws<CommonException>(() => Send(new HttpProvUploadConfig(files)));

            Assert.Equal(CommonErrorCode.TcUpdateRejectedByTc, error.ErrorCode);
            Assert.Empty(device.ConfigFiles);
        }

        [Fact]
        public void ProvGetVersionCfsAndSerial()
        {
            device.Version["TcVersion"] = "2.5";
            device.CfsHardwareId = "CFS-77";
            // The trailing newline is expected back as it was, so the serial is not trimmed.
            device.TcSerial = "TC 0042\n";

            Assert.Equal("2.5", Send(new HttpProvGetVersion()).VersionData.TcVersion);
            Assert.Equal("CFS-77", Send(new HttpProvGetCfs()).CFSHardwareID);
            Assert.Equal("TC 0042\n", Send(new HttpProvGetSerialNumber()).SerialNumber);
        }

        [Fact]
        public void ProvUpdatePassword_SendsTheFormEncodedPassword()
        {
            // Form encoding would alter the ampersand, space and equals sign if they were not
            // escaped, yet the device must receive the original text.
            Send(new HttpProvUpdatePassword("p&w d=1"));

            Assert.Equal("p&w d=1", device.UserPassword);
        }

        [Fact]
        public void JsonHelper_WritesDeviceKeysAndReadsThemBack()
        {
            // The object is written under the key factoryReset, with code and message as its
            // fields.
            Assert.Equal("{\"factoryReset\":{\"code\":10,\"message\":\"admin\"}}",
                JSONHelper.ToString(new FactoryReset(new ReasonClass(10, "admin"))));

            var json = JSONHelper.ToString(new DeviceInventory(new InnerInventory { serialNumber = "S1", inactivityTimer = 5 }));
            var inventory = JSONHelper.Parse<DeviceInventory>(json).deviceInventory;

            Assert.Equal("S1", inventory.serialNumber);
            Assert.Equal(5, inventory.inactivityTimer);
            // A field that was never set comes back null after the round trip.
            Assert.Null(inventory.model);
        }
    }
}
