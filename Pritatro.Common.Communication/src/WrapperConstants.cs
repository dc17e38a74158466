/*
 * Holds the relative request paths and the MIME type strings shared by the Http message classes.
 */
namespace Pritatro.Common.Communication
{
    /// <summary>
    /// Paths have no leading slash. Some classes append "/" plus a name for per-item routes, e.g.
    /// InstallCA + "/" + "root.pem" gives certificate/installCACert/root.pem. These strings go on
    /// the wire as given, so editing one changes every request built from it.
    /// </summary>
    public class HttpWrapperConstants
    {
        public const string AppInventory = "appInventory";
        public const string LicenseInventory = "licenseInventory";
        public const string PackageFile = "packageFile";
        public const string Password = "password";
        public const string DeviceInventory = "deviceInventory";
        public const string DeleteAppInventory = "deleteAppInventory";
        public const string TerminateSession = "terminateSession";
        public const string FactoryReset = "factoryReset";
        public const string DeviceFirmware = "deviceFirmware";
        public const string UninstallAllCA = "certificate/uninstallAllCACerts";
        public const string EnableAllSysCA = "certificate/enableAllSystemCACerts";
        public const string DisableAllSysCA = "certificate/disableAllSystemCACerts";
        public const string InstallCA = "certificate/installCACert";

        public const string ProvConfig = "config";
        public const string ProvVersion = "version";
        public const string ProvCFSHWID = "cfs_hardware_id";
        public const string ProvUser = "updateuser";
        public const string ProvSerialNumber = "serial";

        public const string LMRCodeplug = "lmrCodeplug";

        public const string FileCollection = "fileCollection";
    }

    /// <summary>
    /// Standard MIME type strings used for the Accept and Content-Type headers of the requests.
    /// </summary>
    public class HttpWrapperContentTypes
    {
        public const string OctetStream = "application/octet-stream";
        public const string Json = "application/json";
        public const string Xml = "application/xml";
        public const string WwwFormUrlEncoded = "application/x-www-form-urlencoded";
        public const string TextHtml = "text/html";
        public const string TextPlain = "text/plain";
    }
}
