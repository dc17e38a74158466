/*
 * Tests DenaliSequenceManager's codeplug read and write against the RadioServer that RadioTestBase
 * starts for each test. Each test sets up the server's Files, Inventory and Packages, or inspects
 * them afterwards. Read tests plant a codeplug under the "LMRCodePlug" key, call ReadDevice and
 * check the PbaObject it returns. The write test changes that object, calls WriteDevice and opens
 * the single uploaded package as a zip. A write with no open session is expected to fail with 401,
 * so the write tests first read on the same manager or open a session by hand.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Pritatro.Common.Communication.CommonFile;
using Pritatro.Common.Communication.Pba;
using Pritatro.Common.CustomException;
using Xunit;

namespace Pritatro.Common.Communication.Tests
{
    public class DenaliSequenceTests : RadioTestBase
    {
        private static readonly byte[] Bytes = { 1, 2, 3, 0, 255 };

        /// <summary>
        /// Each call builds a new manager over the shared executor; tests that write after reading
        /// keep one instance from here and use it for both calls.
        /// </summary>
        private DenaliSequenceManager Manager()
        {
            return new DenaliSequenceManager(executor);
        }

        /// <summary>
        /// The PbaObject carries only the password that RadioTestBase gave the RadioServer, so the
        /// read can authenticate.
        /// </summary>
        private PbaObject Read(DenaliSequenceManager manager)
        {
            return manager.ReadDevice(new PbaObject { Password = "secret" }, 1);
        }

        /// <summary>
        /// The codeplug is stored as a name and content pair, and the read tests pick the format
        /// through the name's extension.
        /// </summary>
        private void GiveCodeplug(string name, byte[] content)
        {
            device.Files["LMRCodePlug"] = new KeyValuePair<string, byte[]>(name, content);
        }

        /// <summary>
        /// Builds a valid .cmp image: model, serial and codeplug version are filled in, the given
        /// arrays go into partitions 0, 1 and so on in order, and PartitionCommonFile serializes
        /// the result. The serial matches the one the read tests expect back.
        /// </summary>
        private static byte[] Cmp(params byte[][] partitions)
        {
            var pba = new PbaObject();
            pba.DenaliValidInfo.ModelNumber = "HK2062A";
            pba.DenaliValidInfo.SerialNumber = "482TNA0001";
            pba.CodeplugData.CPVersion = "R01.00";
            for (int i = 0; i < partitions.Length; i++)
            {
                pba.CodeplugData.Partitions[i] = partitions[i];
            }
            return new PartitionCommonFile(true).Serialize(new CodeplugCommFileHeader { HeaderVer = 16 }, pba);
        }

        [Fact]
        public void ReadDevice_CmpCodeplug_GivesItsPartitionsWithTheRadiosVersion()
        {
            GiveCodeplug("CP482TNA0001.cmp", Cmp(Bytes));
            // The inventory version ends in NUL characters, and the test expects ReadDevice to use
            // it with them stripped ("R02.01") instead of the file's "R01.00".
            device.Inventory["bpCodeplugVersion"] = "R02.01\0\0";
            device.Inventory["staged"] = "true";

            var pba = Read(Manager());

            Assert.Equal(Bytes, pba.CodeplugData.Partitions[0]);
            Assert.Equal("R02.01", pba.CodeplugData.CPVersion);
            // The serial in the file and the serial in the radio's inventory are both expected to
            // be 482TNA0001.
            Assert.Equal("482TNA0001", pba.DenaliValidInfo.SerialNumber);
            Assert.Equal("482TNA0001", pba.PbbReadData.Inventory.serialNumber);
            Assert.True(pba.IsStaged);
        }

        [Fact]
        public void ReadDevice_BbfCodeplug_GivesTheBuffer()
        {
            // A .bbf codeplug is not parsed; its raw bytes are expected unchanged in
            // CodeplugBBFBuffer.
            GiveCodeplug("lmr.bbf", Bytes);

            Assert.Equal(Bytes, Read(Manager()).CodeplugBBFBuffer);
        }

        [Fact]
        public void ReadDevice_MissingCorruptOrUnknownCodeplug_ThrowsReadCodeplugFailed()
        {
            var corrupt = Cmp(Bytes);
            // Flipping the low bit of one byte keeps the image's layout but should break its
            // checksum, which gives the mismatch message.
            corrupt[10] ^= 1;
            var cases = new Dictionary<string, string>
            {
                { "", "read Codeplug failed" },
                { "CP.cmp", "Codeplug file checksum mismatch" },
                { "lmr.txt", "not supported codeplug format, only support .bbf,.cmp" }
            };
            // An empty name plants no file at all, a .cmp name gets the corrupted image, and any
            // other extension gets plain bytes. Files is cleared first so that no case sees the
            // previous case's file.
            foreach (var name in cases.Keys)
            {
                device.Files.Clear();
                if (name != "")
                {
                    GiveCodeplug(name, name.EndsWith(".cmp") ? corrupt : Bytes);
                }
                // All three failures are expected to share READCODEPLUG_FAILED and to differ only
                // in their message.
                var error = Assert.Throws<CommonException>(() => Read(Manager()));
                Assert.Equal(CommonErrorCode.READCODEPLUG_FAILED, error.ErrorCode);
                Assert.Equal(cases[name], error.Message);
            }
        }

        [Fact]
        public void WriteDevice_ThenReadBack()
        {
            GiveCodeplug("CP482TNA0001.cmp", Cmp(Bytes));
            var manager = Manager();
            var pba = Read(manager);
            pba.CodeplugData.Partitions[0] = new byte[] { 9, 9 };
            pba.CodeplugData.Partitions[5] = Bytes;
            pba.CodeplugData.CPVersion = "R02.00";
            // The field for partition 5 is expected in validation.xml. The field for partition 6,
            // which was never given content here and has BypassMissing set, is expected to be left
            // out.
            pba.ValidationFields.Add(new ValidationField { PartitionID = 5, LengthInBits = 8, Content = new byte[] { 1 } });
            pba.ValidationFields.Add(new ValidationField { PartitionID = 6, BypassMissing = true, Content = new byte[] { 2 } });

            // The write is expected to close the session and to upload exactly one zip package.
            manager.WriteDevice(pba, 1, null, false);

            Assert.False(device.SessionOpen);
            using (var zip = new ZipArchive(new MemoryStream(device.Packages.Single())))
            {
                var validation = new StreamReader(zip.GetEntry("validation.xml").Open()).ReadToEnd();
                Assert.Contains("<SerialNumber>482TNA0001</SerialNumber>", validation);
                Assert.Contains("<Partition>5</Partition>", validation);
                Assert.Contains("<Value>AQ==</Value>", validation);
                Assert.DoesNotContain("<Partition>6</Partition>", validation);
            }
            // Reading back through the same manager shows that the server keeps the written
            // codeplug, so the new partitions and the new version round-trip.
            var back = Read(manager);
            Assert.Equal(new byte[] { 9, 9 }, back.CodeplugData.Partitions[0]);
            Assert.Equal(Bytes, back.CodeplugData.Partitions[5]);
            Assert.Equal("R02.00", back.CodeplugData.CPVersion);
        }

        [Fact]
        public void WriteDevice_FactoryResetOp_WritesNothing()
        {
            // The session is opened by hand so the check can show that a factory-reset write
            // returns the same object without uploading a package or closing the session.
            Send(new HttpPasswordAuthenticate("secret"));
            var pba = new PbaObject { IsFactoryResetOp = true };

            Assert.Same(pba, Manager().WriteDevice(pba, 1, null, false));
            Assert.Empty(device.Packages);
            Assert.True(device.SessionOpen);
        }

        [Fact]
        public void WriteDevice_WithoutSessionOrForAnotherRadio_ThrowsWriteCodeplugFailed()
        {
            // With no session open the radio answers 401, and the manager reports that status
            // under WRITECODEPLUG_FAILED.
            var error = Assert.Throws<CommonException>(() => Manager().WriteDevice(new PbaObject(), 1, null, false));

            Assert.Equal(CommonErrorCode.WRITECODEPLUG_FAILED, error.ErrorCode);
            Assert.Equal("Unexpected HTTP response status code: 401", error.Message);

            GiveCodeplug("CP482TNA0001.cmp", Cmp(Bytes));
            var manager = Manager();
            var pba = Read(manager);
            // Changing the serial after the read points the package at another radio. The server
            // is expected to reject it with 400, store no package and keep the original codeplug
            // name.
            pba.DenaliValidInfo.SerialNumber = "482TNA0002";

            error = Assert.Throws<CommonException>(() => manager.WriteDevice(pba, 1, null, false));

            Assert.Equal(CommonErrorCode.WRITECODEPLUG_FAILED, error.ErrorCode);
            Assert.Equal("Unexpected HTTP response status code: 400", error.Message);
            Assert.Empty(device.Packages);
            Assert.Equal("CP482TNA0001.cmp", device.Files["LMRCodePlug"].Key);
        }
    }
}
