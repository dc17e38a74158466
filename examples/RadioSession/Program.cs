using System;
using Pritatro.Common.Communication;
using Pritatro.Common.Communication.CommonInterface;
using Pritatro.Common.CustomException;

namespace RadioSession
{
    /// <summary>
    /// Opens a session on one radio, prints its inventory, apps and licences, and ends the session.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: RadioSession.exe <device address> <password>");
                return 2;
            }
            var executor = new HttpMessageExecutor(new Uri(args[0]));
            try
            {
                var session = new HttpPasswordAuthenticate(args[1]);
                executor.SendAndReceiveMessage(session);
                var inventory = session.ResponseData.deviceInventory;
                Console.WriteLine("serial {0}, model {1}, firmware {2}, certificates {3}",
                    inventory.serialNumber, inventory.model, inventory.fwVersion, inventory.certificates);

                var apps = new HttpListApp();
                executor.SendAndReceiveMessage(apps);
                foreach (var app in apps.ResponseData.appInventory)
                {
                    Console.WriteLine("app {0} ({1})", app.appName, app.appLabel);
                }

                var licenses = new HttpListLicense();
                executor.SendAndReceiveMessage(licenses);
                foreach (var license in licenses.ResponseData.licenseInventory)
                {
                    Console.WriteLine("license {0}", license.featureName);
                }

                executor.SendAndReceiveMessage(new HttpTerminateSession((int)TerminationReasonCode.JobComplete, "session complete"));
                Console.WriteLine("session terminated");
                return 0;
            }
            catch (CommonException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
