/*
 * RadioTestBase gives every test a RadioServer on a free loopback port with password "secret" and
 * an HttpMessageExecutor aimed at it, and disposes the server after the test. DeviceMessageTests
 * sends each HTTP message type through that executor. It then checks both the parsed response and
 * the state the server recorded: apps, firmware, packages, certificates, and reset and terminate
 * codes. Most tests send HttpPasswordAuthenticate first, because without a session the server
 * answers 401. The file-based messages fail at construction when their file is missing and expose
 * the file's bytes as RequestMessage content; the two FileMessages tests check this without
 * sending anything.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Pritatro.Common.Communication;
using Pritatro.Common.Communication.CommonInterface;
using Pritatro.Common.CustomException;
using RadioDevice;
using Xunit;

namespace Pritatro.Common.Communication.Tests
{
    /// <summary>
    /// Each test gets its own radio stand-in and an executor for it.
    /// </summary>
    public abstract class RadioTestBase : IDisposable
    {
        protected readonly RadioServer device;
        protected readonly HttpMessageExecutor executor;

        /// <summary>
        /// The executor's base Uri comes from the server's own Address, so it follows whatever port
        /// FreePort picked.
        /// </summary>
        protected RadioTestBase()
        {
            device = new RadioServer(FreePort(), "secret");
            executor = new HttpMessageExecutor(new Uri(device.Address));
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused loopback port. The port is read back and
        /// the listener stopped so that the RadioServer can bind it.
        /// </summary>
        protected static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// xUnit disposes each test class instance after its test, which stops that test's server.
        /// </summary>
        public void Dispose()
        {
            device.Dispose();
        }

        /// <summary>
        /// Returns the same message object so callers can read the ResultCode and ResponseData that
        /// SendAndReceiveMessage fills in on it.
        /// </summary>
        protected T Send<T>(T msg) where T : HttpMessageBase
        {
            executor.SendAndReceiveMessage(msg);
            return msg;
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file with a unique name, and the given bytes then
        /// replace its content.
        /// </summary>
        protected static string TempFile(byte[] content)
        {
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            return path;
        }
    }

    public class DeviceMessageTests : RadioTestBase
    {
        private static readonly byte[] Bytes = { 1, 2, 3, 0, 255 };

        /// <summary>
        /// Sends the password the server was built with, so the session opens.
        /// </summary>
        private void OpenSession()
        {
            Send(new HttpPasswordAuthenticate("secret"));
        }

        [Fact]
        public void PasswordAuthenticate_OpensSessionAndGivesInventory()
        {
            var auth = Send(new HttpPasswordAuthenticate("secret"));

            Assert.Equal(HttpStatusCode.OK, auth.ResultCode);
            Assert.Equal("482TNA0001", auth.ResponseData.deviceInventory.serialNumber);
            Assert.True(device.SessionOpen);
        }

        [Fact]
        public void PasswordAuthenticate_WrongPassword_ThrowsWithTheStatus()
        {
            // A wrong password surfaces as a CommonException with TcRespInvalidRespMessage and the
            // status text, and the server keeps no session.
            var error = Assert.Throws<CommonException>(() => Send(new HttpPasswordAuthenticate("wrong")));

            Assert.Equal(CommonErrorCode.TcRespInvalidRespMessage, error.ErrorCode);
            Assert.Equal("Unexpected HTTP response status code: 401", error.Message);
            Assert.False(device.SessionOpen);
        }

        [Fact]
        public void ReadDeviceInventory_GivesTheDeviceFields()
        {
            // Values set on the server's inventory come back in typed fields. bpModelNumber is
            // never set here, so "HK2062A" comes from the server's own inventory.
            device.Inventory["model"] = "Si700";
            device.Inventory["inactivityTimer"] = 120;
            OpenSession();

            var inventory = Send(new HttpReadDeviceInventory()).ResponseData.deviceInventory;

            Assert.Equal("Si700", inventory.model);
            Assert.Equal(120, inventory.inactivityTimer);
            Assert.Equal("HK2062A", inventory.bpModelNumber);
        }

        [Fact]
        public void ListApp_GivesTheInstalledApps()
        {
            device.Apps["navigator"] = Bytes;
            OpenSession();

            // When only app bytes are installed, appLabel is expected to equal appName.
            var app = Assert.Single(Send(new HttpListApp()).ResponseData.appInventory);

            Assert.Equal("navigator", app.appName);
            Assert.Equal("navigator", app.appLabel);
        }

        [Fact]
        public void InstallApp_ThenRemoveApp()
        {
            OpenSession();

            Send(new HttpInstallApp(TempFile(Bytes), "navigator"));
            // The uploaded file's bytes are stored on the server under the app name given to the
            // message.
            Assert.Equal(Bytes, device.Apps["navigator"]);

            Send(new HttpRemoveApp("navigator"));
            Assert.Empty(Send(new HttpListApp()).ResponseData.appInventory);
        }

        [Fact]
        public void FileMessages_MissingFile_ThrowInvalidArgument()
        {
            // A fresh GUID under the temp folder names a file that does not exist.
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // check expects InvalidArgument from a constructor call alone; no session is opened
            // because none of these messages is sent.
            Action<Action> check = build =>
                Assert.Equal(CommonErrorCode.InvalidArgument, Assert.Throws<CommonException>(build).ErrorCode);
            check(() => new HttpInstallApp(missing, "a"));
            check(() => new HttpInstallCert(missing, "c"));
            check(() => new HttpUpdateLicense(missing));
            check(() => new HttpUpdateFirmware(missing));
            check(() => new HttpPackageProvisioning(missing));
            check(() => new HttpUploadFileCollection(missing));
        }

        [Fact]
        public void FileMessages_ReadOnlyFile_SendItsContent()
        {
            var file = TempFile(Bytes);
            File.SetAttributes(file, FileAttributes.ReadOnly);

            // A reader that shares the file for reading only refuses write access even to root,
            // whom the read-only attribute does not stop.
            using (File.OpenRead(file))
            {
                // Each message's request content must equal the file's bytes even though the file
                // is read-only and already open for reading.
                Action<HttpMessageBase> check = msg =>
                {
                    using (msg.RequestMessage)
                    {
                        Assert.Equal(Bytes, msg.RequestMessage.Content.ReadAsByteArrayAsync().Result);
                    }
                };
                check(new HttpInstallApp(file, "a"));
                check(new HttpInstallCert(file, "c"));
                check(new HttpUpdateLicense(file));
                check(new HttpUpdateFirmware(file));
                check(new HttpPackageProvisioning(file));
                check(new HttpUploadFileCollection(file));
            }
        }

        [Fact]
        public void UpdateLicense_ThenListLicense()
        {
            OpenSession();

            // The license file holds one feature name per line, and ListLicense is expected to
            // return the names in that order.
            Send(new HttpUpdateLicense(TempFile(System.Text.Encoding.UTF8.GetBytes("MNIS\nUEM\n"))));

            var features = Send(new HttpListLicense()).ResponseData.licenseInventory.Select(l => l.featureName);
            Assert.Equal(new[] { "MNIS", "UEM" }, features);
        }

        [Fact]
        public void UpdateFirmware_SendsTheImage()
        {
            OpenSession();

            Send(new HttpUpdateFirmware(TempFile(Bytes)));

            Assert.Equal(Bytes, device.Firmware);
        }

        [Fact]
        public void UpdateFirmware_SameImageToASecondRadio()
        {
            // One temp image goes to two servers, each through its own executor and session, so
            // reading the file for the first message must not stop the second from reading it.
            var image = TempFile(Bytes);
            using (var second = new RadioServer(FreePort(), "secret"))
            {
                var secondExecutor = new HttpMessageExecutor(new Uri(second.Address));
                OpenSession();
                secondExecutor.SendAndReceiveMessage(new HttpPasswordAuthenticate("secret"));

                Send(new HttpUpdateFirmware(image));
                secondExecutor.SendAndReceiveMessage(new HttpUpdateFirmware(image));

                Assert.Equal(Bytes, device.Firmware);
                Assert.Equal(Bytes, second.Firmware);
            }
        }

        [Fact]
        public void PackageProvisioning_SendsThePackage_EmptyReplyGivesNoCollection()
        {
            var package = new MemoryStream();
            // leaveOpen true keeps the MemoryStream usable once the archive is disposed. The
            // archive writes its zip directory at that point, so ToArray is only called after the
            // using block.
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            using (var manifest = new StreamWriter(zip.CreateEntry("Manifest.xml").Open()))
            {
                manifest.Write("<PBBP><action>reboot</action></PBBP>");
            }
            OpenSession();

            // The test expects the exact package bytes to be uploaded and ResponseData to stay
            // null when the reply carries no collection.
            var provisioning = Send(new HttpPackageProvisioning(TempFile(package.ToArray()), true));

            Assert.Equal(package.ToArray(), device.Packages.Single());
            Assert.Null(provisioning.ResponseData);
        }

        [Fact]
        public void Certificates_InstallSwitchAndUninstall()
        {
            OpenSession();

            Send(new HttpInstallCert(TempFile(Bytes), "rootA"));
            Send(new HttpInstallCert(TempFile(Bytes), "rootB"));
            // Certificates are expected in install order, joined by commas, in the inventory's
            // certificates field.
            Assert.Equal("rootA,rootB", Send(new HttpReadDeviceInventory()).ResponseData.deviceInventory.certificates);

            Send(new HttpDisableAllSysCert());
            Assert.False(device.SystemCertsEnabled);
            Send(new HttpEnableAllSysCert());
            Assert.True(device.SystemCertsEnabled);

            Send(new HttpUninstallAllCert());
            Assert.Empty(device.Certificates);
        }

        [Fact]
        public void FactoryReset_SendsTheReasonAndClearsTheDevice()
        {
            device.Apps["navigator"] = Bytes;
            OpenSession();

            // The enum value cast to int is sent with the reason text. The server is expected to
            // record 10, clear the installed apps and end the session.
            Send(new HttpFactoryReset((int)FactoryResetReasonCode.AdminFactoryReset, "admin"));

            Assert.Equal(10, device.ResetCode);
            Assert.Empty(device.Apps);
            Assert.False(device.SessionOpen);
        }

        [Fact]
        public void TerminateSession_EndsTheSession()
        {
            OpenSession();

            Send(new HttpTerminateSession((int)TerminationReasonCode.HaveNoJob, "nothing to do"));

            Assert.Equal(14, device.TerminateCode);
            // Once the session is terminated, any further message needs a new session, so the
            // inventory read is expected to fail with 401.
            var error = Assert.Throws<CommonException>(() => Send(new HttpReadDeviceInventory()));
            Assert.Equal("Unexpected HTTP response status code: 401", error.Message);
        }

        [Fact]
        public void FileCollection_UploadRequestThenDownload()
        {
            // The "UELog" key is the file type that the upload request XML names in file_type.
            device.Files["UELog"] = new System.Collections.Generic.KeyValuePair<string, byte[]>("ue.log", Bytes);
            OpenSession();
            var request = TempFile(System.Text.Encoding.UTF8.GetBytes(
                "<upload_requests><upload_request><filerequest file_type=\"UELog\"/></upload_request></upload_requests>"));

            // The upload is expected to answer 201 Created with a collection name. The download
            // then fetches it as a zip that holds UploadPackageContent.xml and each requested file
            // in a folder named after its type.
            var upload = Send(new HttpUploadFileCollection(request));
            Assert.Equal(HttpStatusCode.Created, upload.ResultCode);
            var download = Send(new HttpDownloadFileCollection(upload.ResponseData.fileCollection.fileName));

            using (var zip = new ZipArchive(new MemoryStream(download.ResponseData)))
            using (var log = new MemoryStream())
            {
                Assert.NotNull(zip.GetEntry("UploadPackageContent.xml"));
                zip.GetEntry("UELog/ue.log").Open().CopyTo(log);
                Assert.Equal(Bytes, log.ToArray());
            }
        }
    }
}
