using System;
using System.Security.Cryptography;
using System.Text;

namespace AcpCryptoLib
{
    /// <summary>
    /// Hash codes that the system-key files carry as text.
    /// </summary>
    public static class HashUtil
    {
        #region Public methods

        /// <summary>
        /// SHA-256 of the UTF-8 bytes of the text, in Base64.
        /// </summary>
        public static string Hash(string data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        #endregion
    }
}
