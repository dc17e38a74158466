// Stands in for the broadband radio (PBB/Denali) and its provisioning/config ("TC") service that
// Pritatro.Common.Communication talks to over HTTP: an HttpListener on 127.0.0.1 that serves their
// endpoints from the state it keeps (password and session, inventory, apps, licences, firmware,
// packages, certificates, collectable files; config files, versions, ids and user password).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace RadioDevice
{
    public class RadioServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly JavaScriptSerializer m_Json = new JavaScriptSerializer();
        private int m_CollectionCount;

        #region device state
        public string Password { get; set; }
        public bool SessionOpen { get; private set; }
        /// <summary>
        /// deviceInventory members by their JSON key; "certificates" is filled in from Certificates.
        /// </summary>
        public Dictionary<string, object> Inventory { get; private set; }
        public Dictionary<string, byte[]> Apps { get; private set; }
        /// <summary>
        /// Feature names; an uploaded licence file names one feature per line.
        /// </summary>
        public List<string> Licences { get; private set; }
        public byte[] Firmware { get; private set; }
        public List<byte[]> Packages { get; private set; }
        public Dictionary<string, byte[]> Certificates { get; private set; }
        public bool SystemCertsEnabled { get; private set; }
        public int? ResetCode { get; private set; }
        public int? TerminateCode { get; private set; }
        /// <summary>
        /// Files an upload request can collect, by file_type: (file name, content).
        /// </summary>
        public Dictionary<string, KeyValuePair<string, byte[]>> Files { get; private set; }
        public Dictionary<string, byte[]> Collections { get; private set; }
        #endregion

        #region config service state
        public Dictionary<string, byte[]> ConfigFiles { get; private set; }
        public Dictionary<string, string> Version { get; private set; }
        public string CfsHardwareId { get; set; }
        public string TcSerial { get; set; }
        public string UserPassword { get; private set; }
        #endregion

        public string Address { get; private set; }

        public RadioServer(int port, string password)
        {
            Password = password;
            Inventory = new Dictionary<string, object>
            {
                { "serialNumber", "482TNA0001" }, { "manufacturer", "Pritatro" }, { "model", "Si500" },
                { "imei", "356938035643809" }, { "fwVersion", "R01.00.00" }, { "inactivityTimer", 300 },
                { "staged", "false" }, { "rmVersion", "1.0" }, { "resultCode", 0 },
                { "bpModelNumber", "HK2062A" }, { "bpCodeplugVersion", "R01.00.00" }, { "bpHostFwVersion", "R01.00.00" }
            };
            Apps = new Dictionary<string, byte[]>();
            Licences = new List<string>();
            Packages = new List<byte[]>();
            Certificates = new Dictionary<string, byte[]>();
            SystemCertsEnabled = true;
            Files = new Dictionary<string, KeyValuePair<string, byte[]>>();
            Collections = new Dictionary<string, byte[]>();
            ConfigFiles = new Dictionary<string, byte[]>();
            Version = new Dictionary<string, string>
            {
                { "TcVersion", "1.0" }, { "configSchemaVersion", "1.0" }, { "configTimestamp", "" },
                { "SACSchemaVersion", "1.0" }, { "SACTimestamp", "" }, { "TGSchemaVersion", "1.0" }, { "TGTimestamp", "" }
            };
            CfsHardwareId = "CFS-0001";
            TcSerial = "TC0001";

            Address = string.Format("http://127.0.0.1:{0}/", port);
            m_Listener.Prefixes.Add(Address);
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                try
                {
                    lock (this)
                    {
                        Handle(context.Request, body.ToArray(), context.Response);
                    }
                }
                catch (Exception e)
                {
                    Reply(context.Response, 400, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private void Handle(HttpListenerRequest request, byte[] body, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.Trim('/');
            string name = null;
            foreach (var prefix in new[] { "appInventory/", "deleteAppInventory/", "certificate/installCACert/", "fileCollection/" })
            {
                if (path.StartsWith(prefix))
                {
                    name = Uri.UnescapeDataString(path.Substring(prefix.Length));
                    path = prefix.TrimEnd('/');
                }
            }
            var call = request.HttpMethod + " " + path;
            var text = Encoding.UTF8.GetString(body);

            switch (call)
            {
                // The config service needs no device session.
                case "GET config":
                    var tag = request.QueryString["FileTag"] ?? "";
                    Reply(response, ConfigFiles.ContainsKey(tag) ? 200 : 404, "application/octet-stream",
                        ConfigFiles.ContainsKey(tag) ? ConfigFiles[tag] : new byte[0]);
                    return;
                case "POST config":
                    UploadConfig(request.ContentType, body, response);
                    return;
                case "GET version":
                    ReplyJson(response, 200, Version);
                    return;
                case "GET cfs_hardware_id":
                    Reply(response, 200, "text/plain", Encoding.UTF8.GetBytes(CfsHardwareId));
                    return;
                case "GET serial":
                    Reply(response, 200, "text/plain", Encoding.UTF8.GetBytes(TcSerial));
                    return;
                case "PUT updateuser":
                    var form = text.Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2)
                        .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p[1]));
                    UserPassword = form["password"];
                    Reply(response, 200, "text/plain", new byte[0]);
                    return;
                case "POST password":
                    SessionOpen = text == Password;
                    if (SessionOpen)
                    {
                        ReplyJson(response, 200, DeviceInventory());
                    }
                    else
                    {
                        Reply(response, 401, "text/plain", new byte[0]);
                    }
                    return;
            }

            if (!SessionOpen)
            {
                Reply(response, 401, "text/plain", new byte[0]);
                return;
            }
            int status = 200;
            switch (call)
            {
                case "GET deviceInventory":
                    ReplyJson(response, 200, DeviceInventory());
                    return;
                case "GET appInventory":
                    ReplyJson(response, 200, new Dictionary<string, object>
                    {
                        { "appInventory", Apps.Keys.Select(a => new Dictionary<string, object> { { "appName", a }, { "appLabel", a } }) }
                    });
                    return;
                case "POST appInventory":
                    Apps[name] = body;
                    break;
                case "POST deleteAppInventory":
                    status = Apps.Remove(name) ? 200 : 404;
                    break;
                case "GET licenseInventory":
                    ReplyJson(response, 200, new Dictionary<string, object>
                    {
                        { "licenseInventory", Licences.Select(l => new Dictionary<string, object> { { "featureName", l } }) }
                    });
                    return;
                case "POST licenseInventory":
                    var features = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
                    Licences.AddRange(features.Except(Licences));
                    status = features.Count > 0 ? 200 : 400;
                    break;
                case "POST deviceFirmware":
                    Firmware = body;
                    break;
                case "POST packageFile":
                    KeepCodeplug(body);
                    Packages.Add(body);
                    break;
                case "POST certificate/installCACert":
                    Certificates[name] = body;
                    break;
                case "POST certificate/uninstallAllCACerts":
                    Certificates.Clear();
                    break;
                case "POST certificate/enableAllSystemCACerts":
                case "POST certificate/disableAllSystemCACerts":
                    SystemCertsEnabled = path.Contains("enable");
                    break;
                case "POST factoryReset":
                    // A reset drops what was installed and ends the session.
                    ResetCode = ReasonCode(text, "factoryReset");
                    Apps.Clear();
                    Licences.Clear();
                    Certificates.Clear();
                    SessionOpen = false;
                    break;
                case "POST terminateSession":
                    TerminateCode = ReasonCode(text, "terminateSession");
                    SessionOpen = false;
                    break;
                case "POST fileCollection":
                    var collection = Collect(text);
                    Collections[collection.Key] = collection.Value;
                    ReplyJson(response, 201, new Dictionary<string, object>
                    {
                        { "fileCollection", new Dictionary<string, object> { { "fileName", collection.Key } } }
                    });
                    return;
                case "GET fileCollection":
                    // Without a name the latest collection is sent.
                    var key = name ?? Collections.Keys.LastOrDefault();
                    status = key != null && Collections.ContainsKey(key) ? 200 : 404;
                    Reply(response, status, "application/octet-stream", status == 200 ? Collections[key] : new byte[0]);
                    return;
                default:
                    status = 404;
                    break;
            }
            Reply(response, status, "text/plain", new byte[0]);
        }

        private Dictionary<string, object> DeviceInventory()
        {
            Inventory["certificates"] = string.Join(",", Certificates.Keys);
            return new Dictionary<string, object> { { "deviceInventory", Inventory } };
        }

        private int ReasonCode(string json, string key)
        {
            var reason = m_Json.Deserialize<Dictionary<string, Dictionary<string, object>>>(json)[key];
            return (int)reason["code"];
        }

        /// <summary>
        /// Zips UploadPackageContent.xml with the files of the requested types; a type the device
        /// has no file for is listed with status NotAvailable.
        /// </summary>
        private KeyValuePair<string, byte[]> Collect(string uploadRequest)
        {
            var requests = XDocument.Parse(uploadRequest).Descendants("filerequest").ToList();
            if (requests.Count == 0)
            {
                throw new InvalidDataException("no filerequest");
            }
            var content = new XElement("upload_package");
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
            {
                foreach (var fileRequest in requests)
                {
                    var fileType = (string)fileRequest.Attribute("file_type");
                    var entry = new XElement("filerequest", new XAttribute("file_type", fileType));
                    if (Files.ContainsKey(fileType))
                    {
                        var file = Files[fileType];
                        var entryName = fileType + "/" + file.Key;
                        using (var stream = archive.CreateEntry(entryName).Open())
                        {
                            stream.Write(file.Value, 0, file.Value.Length);
                        }
                        entry.Add(new XAttribute("status", "Success"),
                            new XElement("files", new XElement("file", new XAttribute("filename", entryName))));
                    }
                    else
                    {
                        entry.Add(new XAttribute("status", "NotAvailable"));
                    }
                    content.Add(entry);
                }
                using (var writer = new StreamWriter(archive.CreateEntry("UploadPackageContent.xml").Open()))
                {
                    new XDocument(new XDeclaration("1.0", "UTF-8", null), content).Save(writer);
                }
            }
            m_CollectionCount++;
            return new KeyValuePair<string, byte[]>("collection" + m_CollectionCount + ".zip", zip.ToArray());
        }

        /// <summary>
        /// A package is a zip whose Manifest.xml lists its components; a CodeplugValidation component
        /// names in its target_check the radio the package is for, and a package for another radio
        /// (serial or model) or whose validation file is no XML is refused. A Codeplug component
        /// becomes the radio's LMRCodePlug file.
        /// </summary>
        private void KeepCodeplug(byte[] package)
        {
            using (var zip = new ZipArchive(new MemoryStream(package)))
            {
                var manifest = XDocument.Load(zip.GetEntry("Manifest.xml").Open());
                foreach (var component in manifest.Descendants("component").Where(c => c.Element("fileType").Value.Trim() == "CodeplugValidation"))
                {
                    var target = XDocument.Load(zip.GetEntry(component.Element("fileName").Value.Trim()).Open()).Descendants("target_check").Single();
                    if ((string)target.Element("SerialNumber") != (string)Inventory["serialNumber"]
                        || (string)target.Element("ModelNumber") != (string)Inventory["bpModelNumber"])
                    {
                        throw new InvalidDataException("package is not for this radio");
                    }
                }
                foreach (var component in manifest.Descendants("component").Where(c => c.Element("fileType").Value.Trim() == "Codeplug"))
                {
                    var fileName = component.Element("fileName").Value.Trim();
                    var codeplug = new MemoryStream();
                    zip.GetEntry(fileName).Open().CopyTo(codeplug);
                    HoldCodeplug(fileName, codeplug.ToArray());
                }
            }
        }

        /// <summary>
        /// Keeps the LMRCodePlug file; a .cmp file (3 header bytes, then length-prefixed strings:
        /// model, serial, radio id, target version and the codeplug's own version) gives the
        /// codeplug version that the inventory reports.
        /// </summary>
        public void HoldCodeplug(string fileName, byte[] content)
        {
            if (fileName.EndsWith(".cmp"))
            {
                var reader = new BinaryReader(new MemoryStream(content, 3, content.Length - 3));
                for (int i = 0; i < 4; i++)
                {
                    reader.ReadString();
                }
                Inventory["bpCodeplugVersion"] = reader.ReadString();
            }
            Files["LMRCodePlug"] = new KeyValuePair<string, byte[]>(fileName, content);
        }

        /// <summary>
        /// Stores each multipart part under its form name; no part, or an empty one, is rejected
        /// with 419 as invalid files.
        /// </summary>
        private void UploadConfig(string contentType, byte[] body, HttpListenerResponse response)
        {
            var boundary = "--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value;
            var latin1 = Encoding.GetEncoding(28591);
            var parts = new Dictionary<string, byte[]>();
            foreach (var section in latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
            {
                var headerEnd = section.IndexOf("\r\n\r\n");
                if (headerEnd < 0)
                {
                    continue; // the preamble and the closing "--"
                }
                var partName = Regex.Match(section.Substring(0, headerEnd), "\\bname=\"?([^\";\r]*)").Groups[1].Value;
                var data = section.Substring(headerEnd + 4, section.Length - headerEnd - 6);
                parts[partName] = latin1.GetBytes(data);
            }
            if (parts.Count == 0 || parts.Values.Any(p => p.Length == 0))
            {
                Reply(response, 419, "text/plain", new byte[0]);
                return;
            }
            foreach (var part in parts)
            {
                ConfigFiles[part.Key] = part.Value;
            }
            Version["configTimestamp"] = DateTime.UtcNow.ToString("s");
            Reply(response, 200, "text/plain", new byte[0]);
        }

        private void ReplyJson(HttpListenerResponse response, int status, object value)
        {
            Reply(response, status, "application/json", Encoding.UTF8.GetBytes(m_Json.Serialize(value)));
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
