using System;
using PasswordVaultAPI;

namespace PasswordVaultExample
{
    /// <summary>
    /// Prints the vault's hash of a group/property in hex (the 4 bytes of "1000" when it cannot be had).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: PasswordVault.exe <group> <property>   (vault folder in PWVAULT_HOME)");
                return 2;
            }
            byte[] hash = PWVAPI.GetProperty(args[0], args[1]);
            Console.WriteLine(BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant());
            return hash.Length == 64 ? 0 : 1;
        }
    }
}
