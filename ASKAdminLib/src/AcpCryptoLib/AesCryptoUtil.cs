using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace AcpCryptoLib
{
    /// <summary>
    /// Writes an XML document to a file encrypted with the library's own AES key, and reads such a
    /// file back. The file holds the 16-byte IV followed by the AES-256-CBC (PKCS7) cipher text of
    /// the document as XmlDocument.Save writes it.
    /// </summary>
    public class AesCryptoUtil
    {
        #region Fields

        private static readonly byte[] m_key =
        {
            0x3A, 0x0A, 0xD2, 0x07, 0x39, 0xB4, 0xB7, 0xE9, 0x59, 0xF6, 0x94, 0x1A, 0x48, 0x8B, 0x53, 0x37,
            0x2C, 0xA0, 0x7C, 0x7B, 0x18, 0x10, 0x2A, 0xB2, 0x56, 0x59, 0xE2, 0xF3, 0x65, 0x68, 0x13, 0x42
        };

        #endregion

        #region Public methods

        /// <summary>
        /// Encrypts the document and writes it to the file, replacing any file of that name.
        /// </summary>
        public void EncryptXMLDoc(XmlDocument doc, string path)
        {
            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    file.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cryptoStream = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        doc.Save(cryptoStream);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a file written by EncryptXMLDoc. A file made with another key, or no such file at
        /// all, throws a CryptographicException or an XmlException.
        /// </summary>
        public XmlDocument DecryptXMLFile(string path)
        {
            XmlDocument doc = new XmlDocument();
            using (Aes aes = CreateAes())
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                if (file.Read(iv, 0, iv.Length) != iv.Length)
                    throw new CryptographicException("The file is too short to be an encrypted document.");
                aes.IV = iv;
                using (CryptoStream cryptoStream = new CryptoStream(file, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    doc.Load(cryptoStream);
                }
            }
            return doc;
        }

        #endregion

        #region Private methods

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.Key = m_key;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        #endregion
    }
}
