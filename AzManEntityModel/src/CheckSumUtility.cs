/*
 * Computes a SHA-256 hash of UTF-8 text made by joining the given strings in order with no
 * separator. Entity classes use it to seal their fields.
 */
using System.Data;
using System.Text;
using System.Security.Cryptography;

namespace AzMan.EntityModel
{
    public static class CheckSumUtility
    {
        /// <summary>
        /// Always returns 32 bytes. Argument order matters, so swapping two values changes the
        /// hash. Null items add nothing to the joined text.
        /// </summary>
        public static byte[] Calculate(params string[] list)
        {
            string cmbHashString = string.Empty;
            byte[] cmbHashBytes;

            foreach (string item in list)
            {
                cmbHashString += item;
            }

            cmbHashBytes  = Encoding.UTF8.GetBytes(cmbHashString);
            using (SHA256 shaM = new SHA256Managed())
            {
                return shaM.ComputeHash(cmbHashBytes);
            }
        }

        public static bool Validate()
        {
            return true;
        }
    }
}
