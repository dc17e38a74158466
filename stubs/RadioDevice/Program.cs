// Stands in for the broadband radio (PBB/Denali) and its provisioning/config ("TC") service:
// starts RadioServer as a console program until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace RadioDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: RadioDevice.exe <port> <password> [<LMR codeplug file>]");
                return 2;
            }
            var server = new RadioServer(int.Parse(args[0]), args[1]);
            if (args.Length == 3)
            {
                server.HoldCodeplug(Path.GetFileName(args[2]), File.ReadAllBytes(args[2]));
            }
            Console.WriteLine("radio listening on {0}", server.Address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
