using System;
using System.IO;
using System.Security;
using AzMan;

namespace AzManExample
{
    /// <summary>
    /// On the store in the database file given (made when missing): creates a user role, adds a
    /// member with a password to it, grants the role its permissions, and prints the roles, their
    /// members and permissions as the store reports them.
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

            AzManService service = AzManService.GetInstance();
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

            foreach (RoleType scope in new[] { RoleType.User, RoleType.Computer, RoleType.All })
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
    }
}
