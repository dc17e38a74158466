/*
 * Writes system-key request files and exported-key files with the same library calls as the pages
 * named in the class summary, in a temporary folder, using an RSA key container that belongs only
 * to these tests, and reads them back. WriteRequest puts the current account name and the
 * container's public key into a request document and AES-encrypts it. WriteExportedKey puts
 * requester, system and access record into a SystemKey element, appends a hash of those three,
 * RSA-encrypts that element for a given public key, stores a hash of the ciphertext in Metadata,
 * and then AES-encrypts the whole file. ReadExportedKey undoes these layers in reverse order: it
 * checks the outer hash before decrypting with the container and the inner hash after, and returns
 * null on either mismatch. Dispose deletes the folder and the container's key pair.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml;
using AcpCryptoLib;
using ASK.Core;
using ASK.Interface;
using Xunit;

namespace ASKAdminLib.Tests
{
    /// <summary>
    /// The system-key files, made and read back as the pages make and read them
    /// (GenerateSystemKeyRequest.Save_Click, SystemKeyManagementPage's export and imports), on a
    /// key container of the tests' own that is deleted afterwards.
    /// </summary>
    public class SystemKeyFileTests : IDisposable
    {
        /// <summary>
        /// The container keeps its key pair between calls, so the public key put into a request
        /// matches the private key ReadExportedKey decrypts with, until Dispose clears it.
        /// </summary>
        private const string Container = "SYSKEY_RSA_ENC_KEY_CONTAINER_TESTS";
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each test instance gets a folder
        /// of its own.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "syskeyfiles_" + Guid.NewGuid().ToString("N"));

        public SystemKeyFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so the request and key files written into the folder go
            // with it.
            Directory.Delete(folder, true);
            CspParameters cspParams = new CspParameters();
            cspParams.KeyContainerName = Container;
            // Opening the container, turning off PersistKeyInCsp and calling Clear removes the key
            // pair from the provider store, so the next test starts with a new container.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cspParams))
            {
                rsa.PersistKeyInCsp = false;
                rsa.Clear();
            }
        }

        // GenerateSystemKeyRequest.Save_Click
        private string WriteRequest(string sysIdText, int keyType)
        {
            string loggedInUser = WindowsIdentity.GetCurrent().Name;
            string publicKey = RsaEncryptionUtil.GetPublicKeyFromContainer(Container, true);

            string reqdata = "<?xml version=\"1.0\"?>\n" +
                              "<SystemKeyRequest>\n";
            reqdata +=        "\t<Requester Name=\"" + loggedInUser + "\">\n";
            reqdata += "\t\t<PublicKey>";
            reqdata += "\t\t\t" + publicKey + "\n";
            reqdata += "\t\t</PublicKey>\n";
            reqdata += "\t</Requester>\n";
            // The system ID is written exactly as given, so "1a2" stays lower case here and is
            // upper-cased or parsed as hex by the reader.
            reqdata +=         "\t<System ID=\"" + sysIdText + "\" Type=\"" + keyType + "\"/>\n";
            reqdata +=        " </SystemKeyRequest>\n";

            XmlDocument doc = new XmlDocument();
            // Parsing before encryption makes badly formed request text fail here rather than when
            // the file is read.
            doc.LoadXml(reqdata);
            // The file name is fixed, so a second request written in the same test replaces the
            // first.
            string path = Path.Combine(folder, "SystemkeyRequest.rmc");
            new AesCryptoUtil().EncryptXMLDoc(doc, path);
            return path;
        }

        // The export for a requester: a <SystemKey> with its inner hash, encrypted for the
        // requester's public key, the outer hash in <Metadata>, then the whole file AES-encrypted.
        private string WriteExportedKey(string requesterName, string rsaPublicKey, int systemId, int keyType, string expirationDate, Guid guid, AccessRecord record)
        {
            string keyData = "<SystemKeyContainer>\n";
            // The HashCode attribute starts empty and is filled in only after the SystemKey
            // element has been encrypted.
            keyData += "\t<Metadata HashCode=\"\"/>\n";
            keyData += "\t<SystemKey>\n";
            keyData += "\t<Requester Name=\"" + requesterName + "\"/>\n";
            // The system ID is written in decimal, so 0x1A2 appears as "418" and is read back with
            // int.Parse.
            keyData += "\t<System Name=\"Site\" ID=\"" + systemId + "\" Type=\"" + keyType + "\" ExpirationDate=\"" + expirationDate + "\" GUID=\"" + guid + "\"/>\n";
            // ToXMLString supplies the Record element that the inner hash and the reader select.
            keyData += record.ToXMLString();
            keyData += "\t</SystemKey>\n";
            keyData += "</SystemKeyContainer>\n";

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(keyData);
            XmlNode sysKeyElement = doc.SelectSingleNode("//SystemKeyContainer/SystemKey");
            XmlElement hashCodeElement = doc.CreateElement("HashCode");
            // The inner hash covers the OuterXml of Requester, System and Record, joined in that
            // order. The HashCode element is appended inside SystemKey, so it is encrypted
            // together with them.
            hashCodeElement.InnerText = HashUtil.Hash(sysKeyElement["Requester"].OuterXml + sysKeyElement["System"].OuterXml + sysKeyElement["Record"].OuterXml);
            sysKeyElement.AppendChild(hashCodeElement);

            // Encryption replaces the SystemKey element with an EncryptedData element, which the
            // outer hash and the reader look up by tag name.
            XmlEncryptionUtil.EncryptXmlDoc(doc, "SystemKey", rsaPublicKey);
            // The outer hash is taken over the ciphertext text, so it can be checked before
            // anything is decrypted.
            doc.SelectSingleNode("//SystemKeyContainer/Metadata").Attributes["HashCode"].Value =
                HashUtil.Hash(doc.GetElementsByTagName("EncryptedData")[0].InnerText);

            // The file is named after the key's GUID with a .key extension.
            string path = Path.Combine(folder, guid + ".key");
            new AesCryptoUtil().EncryptXMLDoc(doc, path);
            return path;
        }

        // OnImportButtonExportedSysKeyClick up to the checks of both hashes: the decrypted
        // document, or null where the page stops on a hash mismatch.
        private static XmlDocument ReadExportedKey(string file)
        {
            AesCryptoUtil aesCryptoUtil = new AesCryptoUtil();
            XmlDocument xmlDoc = aesCryptoUtil.DecryptXMLFile(file);

            XmlNode metaDataElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyContainer/Metadata");
            // The same hash as the writer's outer hash, taken over the first EncryptedData element
            // still in ciphertext.
            string computedHashCode = HashUtil.Hash(xmlDoc.GetElementsByTagName("EncryptedData")[0].InnerText);
            string hashCode = metaDataElement.Attributes["HashCode"].Value;
            // String.Compare returns 0 only for equal strings, so any other result means the file
            // was altered after export.
            if (String.Compare(computedHashCode, hashCode) != 0)
                return null;

            // Decryption uses the private key in the tests' container, so it only succeeds for
            // files exported for that container's public key.
            XmlEncryptionUtil.DecryptXmlDoc(xmlDoc, Container);

            XmlElement xmlDocElement = xmlDoc.DocumentElement;
            XmlNode requesterElement = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/Requester");
            XmlNode systemElement = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/System");
            XmlNode recordElement = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/Record");
            XmlNode computedHashCodeNode = xmlDocElement.SelectSingleNode("//SystemKeyContainer/SystemKey/HashCode");
            // The inner hash is recomputed in the writer's order, Requester then System then
            // Record; a different order would give another hash.
            computedHashCode = HashUtil.Hash(requesterElement.OuterXml + systemElement.OuterXml + recordElement.OuterXml);
            if (String.Compare(computedHashCodeNode.InnerText, computedHashCode) != 0)
                return null;
            return xmlDoc;
        }

        private static AccessRecord Record(string name, int primaryKey)
        {
            XmlDocument doc = new XmlDocument();
            // The name is concatenated without escaping, so a name containing markup characters
            // would not parse.
            doc.LoadXml("<Record><AccessName>" + name + "</AccessName><FieldCode>" + primaryKey + "</FieldCode></Record>");
            return new AccessRecord(doc.DocumentElement, false);
        }

        [Fact]
        public void SystemKeyRequest_WrittenBySaveClick_ReadsBackAsExportSysKeyReadsIt()
        {
            // A lower-case hex ID checks that the reader's ToUpper and base-16 parse accept it.
            string csrFile = WriteRequest("1a2", (int)KeyType.ADVConvKey);

            // ExportSysKey_Click
            XmlDocument xmlDoc = new AesCryptoUtil().DecryptXMLFile(csrFile);
            XmlNode requesterElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyRequest/Requester");
            XmlNode requesterPublicKeyElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyRequest/Requester/PublicKey");
            XmlNode sysElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyRequest/System");

            Assert.Equal(WindowsIdentity.GetCurrent().Name, requesterElement.Attributes["Name"].Value);
            Assert.Equal(RsaEncryptionUtil.GetPublicKeyFromContainer(Container, false), requesterPublicKeyElement.InnerXml);
            Assert.Equal("1A2", sysElement.Attributes["ID"].Value.ToUpper());
            // Base-16 parsing turns "1a2" into 418, which is 0x1A2.
            Assert.Equal(0x1A2, (int)Convert.ToUInt32(sysElement.Attributes["ID"].Value, 16));
            // Type is written as the integer's decimal digits and read back as hex; the two agree
            // only for values 0 to 9.
            Assert.Equal((uint)KeyType.ADVConvKey, Convert.ToUInt32(sysElement.Attributes["Type"].Value, 16));
            // Without the library's key the file is no XML.
            Assert.Throws<XmlException>(() => new XmlDocument().Load(csrFile));
        }

        [Fact]
        public void ExportedSystemKey_ForTheRequestersKey_ImportsWithSystemAndRecord()
        {
            Guid guid = Guid.NewGuid();
            // ToShortDateString and Convert.ToDateTime both use the current culture, so the expiry
            // survives the round trip on the same machine.
            string expirationDate = new DateTime(2030, 5, 6).ToShortDateString();
            // The requester's public key as the export reads it from the request.
            XmlDocument request = new AesCryptoUtil().DecryptXMLFile(WriteRequest("1A2", (int)KeyType.ADVSystemKey));
            // The InnerXml of PublicKey is the form XmlEncryptionUtil.EncryptXmlDoc takes as the
            // requester's key.
            string rsaPublicKey = request.DocumentElement.SelectSingleNode("//SystemKeyRequest/Requester/PublicKey").InnerXml;

            string file = WriteExportedKey("DOMAIN\\user", rsaPublicKey, 0x1A2, 1, expirationDate, guid, Record("Site level", 5));

            // A non-null result means both hashes matched and the container's private key
            // decrypted the SystemKey.
            XmlDocument xmlDoc = ReadExportedKey(file);
            Assert.NotNull(xmlDoc);
            // After decryption no EncryptedData element is left; the plain SystemKey has taken its
            // place.
            Assert.Empty(xmlDoc.GetElementsByTagName("EncryptedData"));
            XmlNode systemElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyContainer/SystemKey/System");
            XmlNode recordElement = xmlDoc.DocumentElement.SelectSingleNode("//SystemKeyContainer/SystemKey/Record");
            Assert.Equal("Site", systemElement.Attributes["Name"].Value);
            // int.Parse matches the decimal form in which WriteExportedKey writes the ID.
            Assert.Equal(0x1A2, int.Parse(systemElement.Attributes["ID"].Value));
            Assert.Equal(1, int.Parse(systemElement.Attributes["Type"].Value));
            Assert.Equal(new DateTime(2030, 5, 6), Convert.ToDateTime(systemElement.Attributes["ExpirationDate"].Value));
            Assert.Equal(guid, new Guid(systemElement.Attributes["GUID"].Value));
            AccessRecord accessLevel = new AccessRecord(recordElement, false);
            Assert.Equal("Site level", accessLevel.Name);
            Assert.Equal(5, accessLevel.PrimaryKey);
        }

        [Fact]
        public void ExportedSystemKey_ChangedAfterExport_FailsItsHash()
        {
            string rsaPublicKey = RsaEncryptionUtil.GetPublicKeyFromContainer(Container, true);
            // Both exports use the container's own key, so the swapped ciphertext below would
            // decrypt on its own; only the outer hash tells the two apart.
            string file = WriteExportedKey("DOMAIN\\user", rsaPublicKey, 0x1A2, 0, "", Guid.NewGuid(), Record("Site level", 5));

            // The encrypted key swapped for one exported for another system.
            XmlDocument other = new AesCryptoUtil().DecryptXMLFile(WriteExportedKey("DOMAIN\\user", rsaPublicKey, 0x1A3, 0, "", Guid.NewGuid(), Record("Site level", 5)));
            XmlDocument changed = new AesCryptoUtil().DecryptXMLFile(file);
            XmlNode encryptedData = changed.GetElementsByTagName("EncryptedData")[0];
            // ImportNode deep-copies the foreign node into this document, which ReplaceChild
            // needs. The Metadata hash still belongs to the first ciphertext, so ReadExportedKey
            // stops at its first check.
            encryptedData.ParentNode.ReplaceChild(changed.ImportNode(other.GetElementsByTagName("EncryptedData")[0], true), encryptedData);
            // The altered document is re-encrypted over the original file, so the reader sees
            // valid AES and XML with a mismatched hash.
            new AesCryptoUtil().EncryptXMLDoc(changed, file);

            Assert.Null(ReadExportedKey(file));
        }

        [Fact]
        public void LegacySoftwareKey_ReadsTheSystemID_OtherFileGivesItsStatus()
        {
            string keyFile = Path.Combine(folder, "1A2.key");
            string otherFile = Path.Combine(folder, "notes.txt");
            // A legacy key file holds the system ID as hex text followed by CRLF.
            File.WriteAllText(keyFile, "1A2\r\n");
            File.WriteAllText(otherFile, "not a key");
            Collection<StatusMsg> readStatus = new Collection<StatusMsg>();

            // "1A2" is read as 0x1A2, and a successful read adds nothing to the status collection.
            Assert.Equal(0x1A2, new LegacySoftwareKey().readASystemKey(keyFile, readStatus));
            Assert.Empty(readStatus);

            // A file without a hex ID gives a result of zero or less and adds exactly one
            // FileError status to the same collection.
            Assert.True(new LegacySoftwareKey().readASystemKey(otherFile, readStatus) <= 0);
            Assert.Equal(AskStatusType.FileError, Assert.Single(readStatus).StatusType);
        }
    }
}
