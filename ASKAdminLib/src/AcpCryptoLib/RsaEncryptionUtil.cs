using System.Security.Cryptography;

namespace AcpCryptoLib
{
    /// <summary>
    /// RSA key pairs kept in named key containers of the current user.
    /// </summary>
    public static class RsaEncryptionUtil
    {
        #region Public methods

        /// <summary>
        /// The public key of the named container as XML text (&lt;RSAKeyValue&gt;).
        /// </summary>
        /// <param name="containerName">Name of the key container</param>
        /// <param name="createIfMissing">Whether a missing container is created with a new key pair;
        /// when false a missing container throws a CryptographicException</param>
        public static string GetPublicKeyFromContainer(string containerName, bool createIfMissing)
        {
            using (RSACryptoServiceProvider rsa = OpenContainer(containerName, createIfMissing))
            {
                return rsa.ToXmlString(false);
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// The key pair of the named container. The container keeps the key after the provider is
        /// disposed.
        /// </summary>
        internal static RSACryptoServiceProvider OpenContainer(string containerName, bool createIfMissing)
        {
            CspParameters cspParams = new CspParameters();
            cspParams.KeyContainerName = containerName;
            if (!createIfMissing)
                cspParams.Flags = CspProviderFlags.UseExistingKey;
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048, cspParams);
            rsa.PersistKeyInCsp = true;
            return rsa;
        }

        #endregion
    }
}
