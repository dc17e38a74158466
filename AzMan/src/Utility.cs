/*
 * Extension method that copies a SecureString's characters into an ordinary managed string through
 * a temporary unmanaged Unicode buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace AzMan
{

    public static class Utility
    {
        public static String ConvertToString(this SecureString secPswd)
        {
                if (secPswd == null)
                {
                    throw new ArgumentNullException("secPswd");
                }

                IntPtr p = IntPtr.Zero;
                try
                {
                    p = Marshal.SecureStringToGlobalAllocUnicode(secPswd);
                    return Marshal.PtrToStringUni(p);
                }
                finally
                {
                    // Wipes and frees the unmanaged copy even when conversion throws; the returned
                    // string itself stays unencrypted in managed memory.
                    Marshal.ZeroFreeGlobalAllocUnicode(p);
                }

        }
    }
}
