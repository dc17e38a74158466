using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace AcpCryptoLib
{
    /// <summary>
    /// XML encryption of an element for the holder of an RSA key pair: the element is encrypted
    /// with a fresh AES-256 session key, and the session key is wrapped with the RSA public key
    /// (OAEP) in an EncryptedKey named by KeyName.
    /// </summary>
    public static class XmlEncryptionUtil
    {
        #region Fields

        private const string KeyName = "rsaKey";

        #endregion

        #region Constructor

        static XmlEncryptionUtil()
        {
            // EncryptedXml finds the session key's algorithm by its URI through CryptoConfig, which
            // lacks the XML encryption names under Mono.
            CryptoConfig.AddAlgorithm(typeof(RijndaelManaged), EncryptedXml.XmlEncAES256Url);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Replaces the first element of that name with an EncryptedData element that only the
        /// holder of the private key can decrypt.
        /// </summary>
        /// <param name="doc">Document holding the element</param>
        /// <param name="elementName">Name of the element to encrypt</param>
        /// <param name="rsaPublicKeyXml">The requester's public key, as GetPublicKeyFromContainer returns it</param>
        public static void EncryptXmlDoc(XmlDocument doc, string elementName, string rsaPublicKeyXml)
        {
            XmlElement element = doc.GetElementsByTagName(elementName)[0] as XmlElement;
            if (element == null)
                throw new XmlException("The document has no element " + elementName + ".");

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            using (RijndaelManaged sessionKey = new RijndaelManaged())
            {
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(rsaPublicKeyXml);
                sessionKey.KeySize = 256;

                EncryptedKey encryptedKey = new EncryptedKey();
                encryptedKey.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSAOAEPUrl);
                encryptedKey.CipherData = new CipherData(EncryptedXml.EncryptKey(sessionKey.Key, rsa, true));
                encryptedKey.KeyInfo.AddClause(new KeyInfoName(KeyName));

                EncryptedData encryptedData = new EncryptedData();
                encryptedData.Type = EncryptedXml.XmlEncElementUrl;
                encryptedData.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);
                encryptedData.KeyInfo.AddClause(new KeyInfoEncryptedKey(encryptedKey));
                encryptedData.CipherData.CipherValue = new EncryptedXml().EncryptData(element, sessionKey, false);

                EncryptedXml.ReplaceElement(element, encryptedData, false);
            }
        }

        /// <summary>
        /// Decrypts the EncryptedData elements of the document in place with the private key of
        /// the named key container.
        /// </summary>
        public static void DecryptXmlDoc(XmlDocument doc, string rsaKeyContainerName)
        {
            using (RSACryptoServiceProvider rsa = RsaEncryptionUtil.OpenContainer(rsaKeyContainerName, false))
            {
                EncryptedXml encryptedXml = new EncryptedXml(doc);
                encryptedXml.AddKeyNameMapping(KeyName, rsa);
                encryptedXml.DecryptDocument();
            }
        }

        #endregion
    }
}
