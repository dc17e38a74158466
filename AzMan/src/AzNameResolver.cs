namespace AzMan
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Pritatro.CommonCPS.ResourceRepository;

    /// <summary>
    /// Code to resolve account name to SID. Returns false if name cannot be converted to SID.
    /// </summary>
    public abstract class AzNameResolver
    {
        #region Nested Helper Classes

        // Native methods
        private static class NativeMethods
        {
            // http://msdn.microsoft.com/en-us/library/aa379601%28VS.85%29.aspx

            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool LookupAccountName
            (
                [MarshalAs(UnmanagedType.LPWStr)] string lpSystemName,
                [MarshalAs(UnmanagedType.LPWStr)] string lpAccountName,
                [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
                ref uint cbSid,
                [MarshalAs(UnmanagedType.LPWStr)] StringBuilder ReferencedDomainName,
                ref uint cchReferencedDomainName,
                out SID_NAME_USE peUse
            );

            [DllImport("kernel32.dll")]
            public static extern IntPtr LocalFree(IntPtr hMem);
        }

        // Grab the enum from the Win32 API documentation
        enum SID_NAME_USE : int
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }

        // These are error codes that are commonly returned                
        const int WIN32_NO_ERROR = 0;
        const int WIN32_ERROR_INSUFFICIENT_BUFFER = 122;
        const int WIN32_ERROR_INVALID_FLAGS = 1004;

        #endregion

        #region Constructor and Methods

        protected AzNameResolver()
        {
            // do nothing
        }

        /// <summary>
        /// Returns true only when the account name maps to a SID. A null systemName makes the
        /// lookup run on the local machine.
        /// </summary>
        public static bool IsNameResolveable(string systemName, string accountName)
        {
            // Local variables
            byte[] sid = null;
            // The first call passes a null SID buffer with size 0, so the API reports the sizes it
            // needs through cbSid and cchReferencedDomainName.
            uint cbSid = 0;
            StringBuilder referencedDomainName = new StringBuilder(64);
            // The domain buffer size is passed in characters; it starts at the capacity of 64.
            uint cchReferencedDomainName = (uint)referencedDomainName.Capacity;
            SID_NAME_USE sidUse;

            // For error handling
            int err = WIN32_NO_ERROR;

            try
            {
                // Make the initial call for LookupAccountName
                if (!NativeMethods.LookupAccountName
                (
                    systemName,
                    accountName,
                    sid,
                    ref cbSid,
                    referencedDomainName,
                    ref cchReferencedDomainName,
                    out sidUse
                ))
                {
                    // Get the error, if it occurs
                    err = Marshal.GetLastWin32Error();

                    // Check if we failed on that call because we provided insufficient buffer. In which case, increase the buffer.
                    if ((err == WIN32_ERROR_INSUFFICIENT_BUFFER) ||
                        (err == WIN32_ERROR_INVALID_FLAGS)) //  shouldn't happen but...
                    {
                        // Allocate buffers of the required size
                        sid = new byte[cbSid];
                        // The domain buffer is grown to the length the API reported before the
                        // second call is made.
                        referencedDomainName.EnsureCapacity((int)cchReferencedDomainName);

                        // Clear the error
                        err = WIN32_NO_ERROR;

                        // Actually make the call
                        if (!NativeMethods.LookupAccountName
                        (
                            systemName,
                            accountName,
                            sid,
                            ref cbSid,
                            referencedDomainName,
                            ref cchReferencedDomainName,
                            out sidUse)
                        )
                        {
                            // If the first call fails with any code other than the two buffer
                            // codes, no retry happens and that code leads to a false result.
                            err = Marshal.GetLastWin32Error();
                        }
                    }
                }
            }
            catch(Exception)
            {
                // Exceptions from the interop calls are replaced with one generic error, so the
                // original exception type is lost.
                throw new Exception(Resources.Error_Name_Resolution_Check);
            }

            return err == WIN32_NO_ERROR;
        }

        /// <summary>
        /// Resolves the name on the local machine.
        /// </summary>
        public static bool IsNameResolveable(string accountName)
        {
            return IsNameResolveable(null, accountName);
        }

        #endregion
    }
}
