using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;

namespace PasswordVaultAPI
{
    public static class PWVAPI
    {
        // PasswordVaultAPI
        //    connects to the Password Vault
        //    it looks for the PWVAULT_HOME directory assigned to the environment variable
        //    it sets the dll lookup to that directory
        //    it retrieves the requested property
        //    it hashes the property, so that the caller cannot see the property value

        private const string pwvaultDllName = "pwvault.dll";
        private const string environmentVariable = "PWVAULT_HOME";

        // pwvaultDllName is the name of the library being using to interact with the password vault
        // environmentVariable holds the directory containing the password vault library

        // Imported functions from the password vault dll
        [DllImport(pwvaultDllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        public static extern PW_CLIENT_VAULT_RC pwv_getProperty(
            string lpcApplicationGroupName, string lpcPropertyName, out IntPtr lpcPropertyValue);

        [DllImport(pwvaultDllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        public static extern PW_CLIENT_VAULT_RC pwv_Free(out IntPtr lpcPropertyValue);

        [DllImport(pwvaultDllName, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        public static extern IntPtr pwv_get_ErrorMessage(PW_CLIENT_VAULT_RC inRC);

        [DllImport("kernel32.dll", SetLastError = true)] // required to set path to dlls
        public static extern bool SetDllDirectory(string pwvaultDllPath);

        /// <summary>
        /// Returns the SHA-512 hash of the property, or the "1000" marker bytes if the vault cannot
        /// be reached or the lookup fails.
        /// </summary>
        public static byte[] GetProperty(string groupName, string propertyName)
        {
            IntPtr lpcPropertyValue;

            byte[] returnValue = Encoding.ASCII.GetBytes("1000"); // returned when the property cannot be obtained
            string passwordVaultPropertyValue = string.Empty;

            // setting the path of the dlls to the PWVAULT_HOME directory (obtained from environment variable)
            try
            {
                string pwvPath = Environment.GetEnvironmentVariable(environmentVariable);
                if (pwvPath == null)
                {
                    throw new Exception();
                }
                // SetDllDirectory must run before the first call into pwvault.dll, because the
                // DllImport library is only loaded on that first call and would otherwise be
                // searched for in the default locations.
                bool pathOk = SetDllDirectory(pwvPath);
                if (!pathOk)
                {
                    throw new Exception();
                }

                // calling the password vault API to obtain the property
                PW_CLIENT_VAULT_RC responseCode = pwv_getProperty(
                    groupName, propertyName, out lpcPropertyValue);
                // The value is copied into a managed string here, before pwv_Free below releases
                // the native buffer that lpcPropertyValue points to.
                passwordVaultPropertyValue = Marshal.PtrToStringAnsi(lpcPropertyValue);

                // confirming the response from the API
                IntPtr responseMessagePtr = pwv_get_ErrorMessage(responseCode);
                string responseMessage = Marshal.PtrToStringAnsi(responseMessagePtr);
                // Success is judged by the message text the library returns, not by comparing
                // responseCode with RC_PWV_SUCCESS.
                if (responseMessage != "Success")
                {
                    throw new Exception();
                }
                // freeing memory used by password vault API
                pwv_Free(out lpcPropertyValue);
            }
            catch
            {
                // Every failure in the block above ends here and returns the 4 ASCII bytes of
                // "1000". A successful result is always a 64-byte SHA-512 hash, so callers can
                // tell the two apart by length.
                return returnValue;
            }

            // the password vault value, p, is put through a hash h(p) = q
            // q is what is returned, so p is never shown outside of this function
            SHA512 sha512Hasher = new SHA512Managed();
            // The value is encoded as ASCII before hashing, so callers must hash the same ASCII
            // bytes to get a matching result. An empty property value still yields a 64-byte hash.
            return sha512Hasher.ComputeHash(Encoding.ASCII.GetBytes(passwordVaultPropertyValue));
        }

        /// <summary>
        /// These numbers are the return codes that the pwvault.dll functions pass back, so each one
        /// must keep its value for the marshalled result to match.
        /// </summary>
        public enum PW_CLIENT_VAULT_RC

        {
            RC_PWV_SUCCESS = 0,
            RC_PWV_ERR_CANT_OPEN_CONFIG_FILE = 4,
            RC_PWV_ERR_CANT_LOCK_CONFIG_FILE = 5,
            RC_PWV_ERR_CANT_UNLOCK_CONFIG_FILE = 6,
            RC_PWV_ERR_APP_GROUP_DOESNOT_EXIST = 7,
            RC_PWV_ERR_CANT_OPEN_CONTEXT_FILE = 8,
            RC_PWV_ERR_DATA_PROPERTY_DOESNOT_EXIST = 9,
            RC_PWV_ERR_MEM_ALLOC = 14,
            RC_PWV_ERR_FAILED_TO_DECRYPT_DATA = 21,
            RC_PWV_ERR_APP_GRP_NAME_RESERVED = 23,
            RC_PWV_CANT_GET_DATA_FOLDER = 24,
            RC_PWV_CANT_GET_CONFIG_FOLDER = 25,
            RC_PWV_UNSUPPORTED_OPTION = 27,
            RC_PWV_UNSUPPORTED_ENCRYPTION = 28,
            RC_PWV_UNSUPPORTED_HASH_METHOD = 29,
            RC_PWV_LOAD_LIBRARY_FAILED = 30,
            RC_PWV_ERR_CANT_OPEN_DATA_FILE = 41,
            RC_PWV_ERR_DATA_HASH_NOT_MATCHED = 43,
            RC_PWV_PROP_NAME_INVALID_LEN = 45,
            RC_PWV_JNI_ERR = 50,
            RC_PWV_WRONG_INPUT_PARAMETERS = 253,
            RC_PWV_OTHER_ERRORS = 255
        }
    }
}
