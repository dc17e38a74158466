// Stands in for the SQL Server database's tables: in a SQLite file that lacks them it creates the
// tables of AzmanContext (the Az tables and the aspnet_Roles and aspnet_Users tables that the model
// maps) and the other aspnet tables that the role and membership providers keep, in SQL Server's
// column types and with their keys.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// The aspnet_Membership table made here has fewer columns than the one aspnet_regsql creates
    /// for SqlMembershipProvider, which also holds PasswordFormat, MobilePIN and the failed-answer
    /// count and attempt-window columns.
    /// </summary>
    public static class SqlServerSchema
    {
        /// <summary>
        /// Table name and the statement that creates it.
        /// </summary>
        private static readonly Dictionary<string, string> Tables = new Dictionary<string, string>
        {
            { "aspnet_Roles", "CREATE TABLE [aspnet_Roles] ([ApplicationId] uniqueidentifier NOT NULL, [RoleId] uniqueidentifier NOT NULL PRIMARY KEY, " +
                "[RoleName] nvarchar(256) NOT NULL, [LoweredRoleName] nvarchar(256) NOT NULL, [Description] nvarchar(256) NULL, " +
                "UNIQUE ([ApplicationId], [LoweredRoleName]))" },
            { "aspnet_Users", "CREATE TABLE [aspnet_Users] ([ApplicationId] uniqueidentifier NOT NULL, [UserId] uniqueidentifier NOT NULL PRIMARY KEY, " +
                "[UserName] nvarchar(256) NOT NULL, [LoweredUserName] nvarchar(256) NOT NULL, [MobileAlias] nvarchar(16) NULL, " +
                "[IsAnonymous] bit NOT NULL DEFAULT 0, [LastActivityDate] datetime NOT NULL, UNIQUE ([ApplicationId], [LoweredUserName]))" },
            { "aspnet_Applications", "CREATE TABLE [aspnet_Applications] ([ApplicationName] nvarchar(256) NOT NULL, " +
                "[LoweredApplicationName] nvarchar(256) NOT NULL UNIQUE, [ApplicationId] uniqueidentifier NOT NULL PRIMARY KEY, [Description] nvarchar(256) NULL)" },
            { "aspnet_UsersInRoles", "CREATE TABLE [aspnet_UsersInRoles] ([UserId] uniqueidentifier NOT NULL REFERENCES [aspnet_Users] ([UserId]), " +
                "[RoleId] uniqueidentifier NOT NULL REFERENCES [aspnet_Roles] ([RoleId]), PRIMARY KEY ([UserId], [RoleId]))" },
            { "aspnet_Membership", "CREATE TABLE [aspnet_Membership] ([ApplicationId] uniqueidentifier NOT NULL, " +
                "[UserId] uniqueidentifier NOT NULL PRIMARY KEY REFERENCES [aspnet_Users] ([UserId]), [Password] nvarchar(128) NOT NULL, " +
                "[PasswordSalt] nvarchar(128) NOT NULL, [Email] nvarchar(256) NULL, [LoweredEmail] nvarchar(256) NULL, " +
                "[PasswordQuestion] nvarchar(256) NULL, [PasswordAnswer] nvarchar(128) NULL, [IsApproved] bit NOT NULL, [IsLockedOut] bit NOT NULL, " +
                "[CreateDate] datetime NOT NULL, [LastLoginDate] datetime NOT NULL, [LastPasswordChangedDate] datetime NOT NULL, " +
                "[LastLockoutDate] datetime NOT NULL, [FailedPasswordAttemptCount] int NOT NULL, [Comment] ntext NULL)" },
            { "AzAccessLevel", "CREATE TABLE [AzAccessLevel] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar NOT NULL, [Data] nvarchar NOT NULL, " +
                "[ReadOnly] bit NOT NULL, [CheckSum] varbinary NOT NULL, [CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" },
            { "AzGlobalLookup", "CREATE TABLE [AzGlobalLookup] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [CurrentRID] int NOT NULL, " +
                "[AppInstanceID] uniqueidentifier NOT NULL, [EnableMachineAuth] bit NOT NULL, [EnableUserAuth] bit NOT NULL)" },
            { "AzPermission", "CREATE TABLE [AzPermission] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar NOT NULL, [Description] nvarchar NULL, " +
                "[CheckSum] varbinary NOT NULL, [CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" },
            { "AzRole", "CREATE TABLE [AzRole] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Type] int NOT NULL, [Description] nvarchar NULL, " +
                "[Owner_RoleId] uniqueidentifier NULL REFERENCES [aspnet_Roles] ([RoleId]), " +
                "[CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" },
            { "AzRolePermission", "CREATE TABLE [AzRolePermission] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Granted] bit NOT NULL, " +
                "[Permission_ID] uniqueidentifier NULL REFERENCES [AzPermission] ([ID]), [Role_ID] uniqueidentifier NULL REFERENCES [aspnet_Roles] ([RoleId]), " +
                "[CheckSum] varbinary NOT NULL, [CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" },
            { "AzSystemKeyPermission", "CREATE TABLE [AzSystemKeyPermission] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar NOT NULL, " +
                "[SystemID] int NOT NULL, [KeyType] int NOT NULL, [AccessLevel_ID] uniqueidentifier NULL REFERENCES [AzAccessLevel] ([ID]), " +
                "[Source] int NOT NULL, [SerialNumber] nvarchar NULL, [NeverExpires] bit NOT NULL, [ExpirationDate] datetime NULL, " +
                "[CheckSum] varbinary NOT NULL, [CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" },
            { "AzRoleSystemKeyPermission", "CREATE TABLE [AzRoleSystemKeyPermission] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, " +
                "[SystemKey_ID] uniqueidentifier NULL REFERENCES [AzSystemKeyPermission] ([ID]), [Role_ID] uniqueidentifier NULL REFERENCES [aspnet_Roles] ([RoleId]), " +
                "[CheckSum] varbinary NOT NULL, [CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" },
            { "AzMemberSystemKeyPermission", "CREATE TABLE [AzMemberSystemKeyPermission] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, " +
                "[SystemKey_ID] uniqueidentifier NULL REFERENCES [AzSystemKeyPermission] ([ID]), [Owner_UserId] uniqueidentifier NULL REFERENCES [aspnet_Users] ([UserId]), " +
                "[CheckSum] varbinary NOT NULL, [CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" },
            { "AzUser", "CREATE TABLE [AzUser] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Source] int NOT NULL, [Type] int NOT NULL, [Description] nvarchar NULL, " +
                "[Owner_UserId] uniqueidentifier NULL REFERENCES [aspnet_Users] ([UserId]), [IsActivated] bit NOT NULL, " +
                "[CreationDate] datetime NOT NULL, [LastModifiedDate] datetime NOT NULL)" }
        };

        internal static void OnConnectionChanged(object sender, ConnectionEventArgs e)
        {
            if (e.EventType == SQLiteConnectionEventType.Opened)
            {
                PrepareDatabase((SQLiteConnection)sender);
            }
        }

        /// <summary>
        /// Checks foreign keys on the open connection, as SQL Server always does (set this way it also
        /// holds inside a transaction that the connection joined on opening), and creates each table
        /// that its database lacks.
        /// </summary>
        public static void PrepareDatabase(SQLiteConnection connection)
        {
            connection.SetConfigurationOption(SQLiteConfigDbOpsEnum.SQLITE_DBCONFIG_ENABLE_FKEY, true);
            HashSet<string> existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (SQLiteCommand command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    existing.Add(reader.GetString(0));
                }
            }
            foreach (KeyValuePair<string, string> table in Tables)
            {
                if (!existing.Contains(table.Key))
                {
                    // Text compares without case, as under SQL Server's default collation.
                    using (SQLiteCommand command = new SQLiteCommand(Regex.Replace(table.Value, @"nvarchar(\(\d+\))?", "$0 COLLATE NOCASE"), connection))
                    {
                        // SQLite does not hold a value to its declared length, so text longer than
                        // an nvarchar(256) column is stored whole, where SQL Server stops the
                        // statement with a truncation error. NOCASE folds only ASCII letters, so
                        // other letters still compare by case here, unlike a case-insensitive SQL
                        // Server collation.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
