/*
 * Defines the JSON shapes exchanged with the device. JSONHelper's DataContractJsonSerializer
 * writes each [DataMember] property under its exact property name, so renaming a property changes
 * the wire format. Single-property wrappers such as DeviceInventory, FileCollection and
 * FactoryReset add one level of nesting, so an inventory travels as
 * {"deviceInventory":{"serialNumber":...}}. Request classes build these objects through their
 * constructors, and the Http message classes parse replies back into them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pritatro.Common.Communication
{
    /// <summary>
    /// One entry of an AppInventory list. versionCode is an int, so a reply that gives it as a JSON
    /// string fails to parse.
    /// </summary>
    [DataContract]
    public class App
    {
        [DataMember]
        public string appName { get; set; }
        [DataMember]
        public string appLabel { get; set; }
        [DataMember]
        public int versionCode { get; set; }
        [DataMember]
        public string versionName { get; set; }

        /// <summary>
        /// Used only when building objects locally. The data contract serializer does not call
        /// constructors when reading, so a parsed App gets values only from the keys present in the
        /// JSON.
        /// </summary>
        public App(string name, string label, int code, string vname)
        {
            appName = name;
            appLabel = label;
            versionCode = code;
            versionName = vname;
        }
    }
    /// <summary>
    /// Serializes as {"appInventory":[{"appName":...},...]}.
    /// </summary>
    [DataContract]
    public class AppInventory
    {
        [DataMember]
        public List<App> appInventory { get; set; }

        /// <summary>
        /// Starts with an empty list so locally built inventories can be added to at once. Parsed
        /// replies skip this constructor, so a reply without an appInventory key leaves the list
        /// null.
        /// </summary>
        public AppInventory()
        {
            appInventory = new List<App>();
        }
    }

    /// <summary>
    /// Keys missing from a reply leave the string members null and the int members inactivityTimer
    /// and resultCode at 0.
    /// </summary>
    [DataContract]
    public class InnerInventory
    {
        [DataMember]
        public string serialNumber { get; set; }
        [DataMember]
        public string manufacturer { get; set; }
        [DataMember]
        public string model { get; set; }
        [DataMember]
        public string imei { get; set; }
        [DataMember]
        public string fwVersion { get; set; }
        [DataMember]
        public int inactivityTimer { get; set; }
        [DataMember]
        public string staged { get; set; }
        [DataMember]
        public string rmVersion { get; set; }
        [DataMember]
        public string lastPackage { get; set; }
        [DataMember]
        public string certificates { get; set; }
        [DataMember]
        public int resultCode { get; set; }
        [DataMember]
        public string bpModelNumber { get; set; }
        [DataMember]
        public string bpCodeplugVersion { get; set; }
        [DataMember]
        public string bpHostFwVersion { get; set; }
        [DataMember]
        public string currentDevConfigVer { get; set; }
        [DataMember]
        public string supportedDevConfigVer { get; set; }

        /// <summary>
        /// Arguments map by position, and several have short names (ver to rmVersion, certi to
        /// certificates, cpversion to bpCodeplugVersion, bpversion to bpHostFwVersion). Swapping
        /// two string arguments still compiles but stores the wrong values.
        /// </summary>
        public InnerInventory(string serialNo, string manufacturer, string model, string imei, string fwVersion, int timer, string staged, string ver, string package, string certi, int result, string modelNumber, string cpversion, string bpversion, string currentDevConfigVersion, string supportedDevConfigVersion)
        {
            this.serialNumber = serialNo;
            this.manufacturer = manufacturer;
            this.model = model;
            this.imei = imei;
            this.fwVersion = fwVersion;
            this.inactivityTimer = timer;
            this.staged = staged;
            this.rmVersion = ver;
            this.lastPackage = package;
            this.certificates = certi;
            this.resultCode = result;
            this.bpModelNumber = modelNumber;
            this.bpCodeplugVersion = cpversion;
            this.bpHostFwVersion = bpversion;
            this.currentDevConfigVer = currentDevConfigVersion;
            this.supportedDevConfigVer = supportedDevConfigVersion;
        }

        /// <summary>
        /// Leaves every member null or zero.
        /// </summary>
        public InnerInventory()
        {
        }
    }

    /// <summary>
    /// Adds the outer "deviceInventory" key that the device's inventory and password replies are
    /// parsed from.
    /// </summary>
    [DataContract]
    public class DeviceInventory
    {
        [DataMember]
        public InnerInventory deviceInventory { get; set; }

        public DeviceInventory(InnerInventory inner)
        {
            this.deviceInventory = inner;
        }
    }

    /// <summary>
    /// Serializes as {"fileCollection":{"fileName":"..."}} around a single UELog.
    /// </summary>
    [DataContract]
    public class FileCollection
    {
        [DataMember]
        public UELog fileCollection { get; set; }

        public FileCollection(UELog log)
        {
            fileCollection = log;
        }
    }

    [DataContract]
    public class UELog
    {
        [DataMember]
        public string fileName { get; set; }

        public UELog(string name)
        {
            fileName = name;
        }
    }

    /// <summary>
    /// Puts the ReasonClass JSON under a "factoryReset" key. HttpFactoryReset sends it as the
    /// request body.
    /// </summary>
    [DataContract]
    public class FactoryReset
    {
        [DataMember]
        public ReasonClass factoryReset { get; set; }

        public FactoryReset(ReasonClass reason)
        {
            this.factoryReset = reason;
        }
    }


    /// <summary>
    /// Member names are mixed case, and the keys must match the reply exactly: "TcVersion" and
    /// "SACSchemaVersion" differ from "tcVersion". All values are strings, so the timestamps stay
    /// as text.
    /// </summary>
    [DataContract]
    public class ProvVersion
    {
        [DataMember]
        public string TcVersion { get; set; }
        [DataMember]
        public string configSchemaVersion { get; set; }
        [DataMember]
        public string configTimestamp { get; set; }
        [DataMember]
        public string SACSchemaVersion { get; set; }
        [DataMember]
        public string SACTimestamp { get; set; }
        [DataMember]
        public string TGSchemaVersion { get; set; }
        [DataMember]
        public string TGTimestamp { get; set; }

        public ProvVersion(string tcVersion, string configSchemaVersion, string configTimestamp, string sacSchemaVersion, string sacTimestamp, string tgSchemaVersion, string tgTimestamp)
        {
            TcVersion = tcVersion;
            this.configSchemaVersion = configSchemaVersion;
            this.configTimestamp = configTimestamp;
            SACSchemaVersion = sacSchemaVersion;
            SACTimestamp = sacTimestamp;
            TGSchemaVersion = tgSchemaVersion;
            TGTimestamp = tgTimestamp;
        }
    }

    [DataContract]
    public class License
    {
        [DataMember]
        public string featureName { get; set; }

        public License(string name)
        {
            featureName = name;
        }
    }

    [DataContract]
    public class LicenseInventory
    {
        /// <summary>
        /// Parsed replies without this key leave the list null, for the same reason as
        /// AppInventory.
        /// </summary>
        [DataMember]
        public List<License> licenseInventory { get; set; }

        public LicenseInventory()
        {
            licenseInventory = new List<License>();
        }
    }

    /// <summary>
    /// Serializes as {"Password":"..."} with a capital P, because the key follows the property
    /// name.
    /// </summary>
    [DataContract]
    public class AuthenticatePassword
    {
        [DataMember]
        public string Password { get; set; }

        public AuthenticatePassword(string password)
        {
            Password = password;
        }
    }

}
