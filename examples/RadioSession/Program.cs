/*
 * Talks to one radio through an HttpMessageExecutor at the given address. With only an address and
 * password, it authenticates, prints the inventory, apps and licences, then terminates the
 * session. With read-codeplug it reads the device through DenaliSequenceManager, describes the
 * codeplug and can save it. With write-codeplug it reads first and then writes a .cmp file. Exit
 * codes are 0 on success, 1 for a caught failure, and 2 for bad arguments.
 */
using System;
using System.IO;
using System.Linq;
using Pritatro.Common.Communication;
using Pritatro.Common.Communication.CommonFile;
using Pritatro.Common.Communication.CommonInterface;
using Pritatro.Common.Communication.Pba;
using Pritatro.Common.CustomException;

namespace RadioSession
{
    /// <summary>
    /// Opens a session on one radio, prints its inventory, apps and licences, and ends the session;
    /// or reads its codeplug (saving it to a file if one is named), or writes a .cmp codeplug to it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A null command selects the session listing.
            var command = args.Length > 2 ? args[2] : null;
            // Accepted forms are two arguments, three or four with read-codeplug, and exactly four
            // with write-codeplug; for example "addr pw write-codeplug" returns 2.
            if (args.Length < 2 || (command != null && command != "read-codeplug" && command != "write-codeplug")
                || (command == "write-codeplug" && args.Length != 4))
            {
                Console.Error.WriteLine("usage: RadioSession.exe <device address> <password> [read-codeplug [<file>] | write-codeplug <file>]");
                return 2;
            }
            var executor = new HttpMessageExecutor(new Uri(args[0]));
            try
            {
                if (command == null)
                {
                    ShowSession(executor, args[1]);
                }
                else
                {
                    // A write follows a read in the same session; the write ends it.
                    var manager = new DenaliSequenceManager(executor);
                    // The PbaObject passed in holds only the password; the same 1 is also given to
                    // WriteDevice below.
                    var pba = manager.ReadDevice(new PbaObject { Password = args[1] }, 1);
                    if (command == "read-codeplug")
                    {
                        ShowCodeplug(pba, args.Length > 3 ? args[3] : null);
                        // A read alone leaves the session open, so it is ended here with
                        // JobComplete.
                        executor.SendAndReceiveMessage(new HttpTerminateSession((int)TerminationReasonCode.JobComplete, "read complete"));
                    }
                    else
                    {
                        // The file bytes are parsed into a codeplug object; a malformed file
                        // throws and is caught below.
                        var codeplug = new PartitionCommonFile(true).Deserialize(File.ReadAllBytes(args[3]));
                        manager.WriteDevice(codeplug, 1, null, false);
                        // The serial number printed comes from the file's codeplug, not from the
                        // radio.
                        Console.WriteLine("codeplug written to {0}", codeplug.DenaliValidInfo.SerialNumber);
                    }
                }
                return 0;
            }
            // A file that is no .cmp codeplug (InvalidDataException, EndOfStreamException) or cannot
            // be read or written is reported as the radio's refusals are.
            catch (Exception e) when (e is CommonException || e is InvalidDataException || e is IOException)
            {
                // Exceptions of other types are not caught and leave Main.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static void ShowSession(HttpMessageExecutor executor, string password)
        {
            // The authenticate message opens the session, and its response carries the inventory
            // printed on the first line.
            var session = new HttpPasswordAuthenticate(password);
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

            // Termination is sent only after the app and licence lists have been read through the
            // same executor.
            executor.SendAndReceiveMessage(new HttpTerminateSession((int)TerminationReasonCode.JobComplete, "session complete"));
            Console.WriteLine("session terminated");
        }

        private static void ShowCodeplug(PbaObject pba, string fileName)
        {
            byte[] file = pba.CodeplugBBFBuffer;
            // A .bbf buffer from the radio is used as the file as it is; otherwise a file is built
            // from the partitioned codeplug.
            if (file != null)
            {
                Console.WriteLine("codeplug .bbf, {0} bytes", file.Length);
            }
            else
            {
                // Each partition prints as its key and byte length, for example "0: 512 bytes".
                Console.WriteLine("codeplug {0} for {1} {2}, partitions {3}", pba.CodeplugData.CPVersion,
                    pba.DenaliValidInfo.ModelNumber, pba.DenaliValidInfo.SerialNumber,
                    string.Join(", ", pba.CodeplugData.Partitions.Select(p => p.Key + ": " + p.Value.Length + " bytes")));
                var header = new CodeplugCommFileHeader()
                {
                    HeaderVer = (byte)16,
                    FullDelta = FullDeltaCodeplug.FULL_CODEPLUG,
                    Level = InfoLevel.ExtendedInfo,
                };
                // The header and the read PBA are serialized into the same
                // PartitionCommonFile(true) form that the write branch deserializes.
                file = new PartitionCommonFile(true).Serialize(header, pba);
            }
            // Without a file name the bytes are built but only described on the console.
            if (fileName != null)
            {
                File.WriteAllBytes(fileName, file);
            }
        }
    }
}
