using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using AzMan;

namespace AzManExample
{
    /// <summary>
    /// On the store in the database file given (made when missing): first makes the store's fixed
    /// roles that it lacks, as the product's setup does; then creates a user role, adds a member
    /// with a password to the store and to the role, grants the role its permissions, and prints
    /// the roles, their members and permissions as the store reports them. A failure the store
    /// reports ends the run with its message.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: AzManExample.exe <database file> <role> <member> <password>");
                return 2;
            }
            // The config's connection string is Data Source=|DataDirectory|, here the file itself.
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetFullPath(args[0]));

            try
            {
                AzManService service = AzManService.GetInstance();
                var scopes = new[] { RoleType.User, RoleType.Computer, RoleType.All };
                var fixedRoles = new Dictionary<string, RoleType>
                {
                    { AzDefinitions.AllUsers, RoleType.User }, { AzDefinitions.RMAdministrator, RoleType.User }, { AzDefinitions.RMClientUser, RoleType.User },
                    { AzDefinitions.AllMachines, RoleType.Computer }, { AzDefinitions.DP, RoleType.Computer }, { AzDefinitions.JP, RoleType.Computer },
                    { AzDefinitions.RMC, RoleType.Computer }, { AzDefinitions.JobServer, RoleType.Computer }, { AzDefinitions.RMServer, RoleType.Computer }
                };
                var storedRoles = scopes.SelectMany(scope => service.GetRoles(scope)).Select(role => role.Name).ToList();
                foreach (var fixedRole in fixedRoles.Where(role => !storedRoles.Contains(role.Key)))
                {
                    service.AddRole(fixedRole.Key, "Fixed role of the store", fixedRole.Value);
                }

                service.AddRole(args[1], "Role added by the example", RoleType.User);
                SecureString password = new SecureString();
                foreach (char c in args[3])
                {
                    password.AppendChar(c);
                }
                service.AddMemberToStore(new AzMember { Name = args[2], Type = MemberType.User, Source = MemberSourceType.NonDomain }, password, true);
                service.AddUserToRole(args[1], args[2]);
                foreach (var permission in service.GetRolePermissions(args[1]))
                {
                    permission.Granted = true;
                    permission.UpdateCheckSum();
                    service.UpdateRolePermission(permission);
                }

                foreach (RoleType scope in scopes)
                {
                    foreach (AzRoleSummary role in service.GetRoles(scope))
                    {
                        Console.WriteLine("role {0} ({1}): {2}", role.Name, role.Type, role.Description);
                        foreach (AzRoleMember member in service.GetRoleMembers(role.Name))
                        {
                            Console.WriteLine("  member {0}", member.Name);
                        }
                        foreach (var permission in service.GetRolePermissions(role.Name))
                        {
                            Console.WriteLine("  permission {0}: {1}", permission.AzPermission.Name, permission.Granted ? "granted" : "denied");
                        }
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
