// Stands in for the part of the ASP.NET SQL Server store (aspnet_Applications, aspnet_Users) that
// the stored procedures of the role and membership providers share: the application's row and its
// users, in the database that the provider's connection string names.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace SqlServerStandIn
{
    internal sealed class AspNetStore
    {
        private readonly string connectionString;

        /// <summary>
        /// Takes the connection string that the provider's connectionStringName names.
        /// </summary>
        public AspNetStore(NameValueCollection config)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[config["connectionStringName"] ?? string.Empty];
            if (settings == null || string.IsNullOrEmpty(settings.ConnectionString))
            {
                throw new ProviderException("The connection name '" + config["connectionStringName"] + "' was not found in the application's configuration.");
            }
            this.connectionString = settings.ConnectionString;
            // Its static constructor hooks the schema to every connection that opens, these too.
            RuntimeHelpers.RunClassConstructor(typeof(SqlServerProviderServices).TypeHandle);
        }

        /// <summary>
        /// The application's ID, its row added on first use.
        /// </summary>
        public Guid ApplicationId(string applicationName)
        {
            object id = Scalar("SELECT ApplicationId FROM aspnet_Applications WHERE LoweredApplicationName = @p0", applicationName.ToLowerInvariant());
            if (id != null)
            {
                return (Guid)id;
            }
            Guid newId = Guid.NewGuid();
            Execute("INSERT INTO aspnet_Applications (ApplicationName, LoweredApplicationName, ApplicationId) VALUES (@p0, @p1, @p2)",
                applicationName, applicationName.ToLowerInvariant(), newId);
            return newId;
        }

        /// <summary>
        /// The ID of the application's user of that name (null when there is none).
        /// </summary>
        public Guid? UserId(string applicationName, string userName)
        {
            return (Guid?)Scalar("SELECT u.UserId FROM aspnet_Users u JOIN aspnet_Applications a ON a.ApplicationId = u.ApplicationId " +
                "WHERE a.LoweredApplicationName = @p0 AND u.LoweredUserName = @p1", applicationName.ToLowerInvariant(), userName.ToLowerInvariant());
        }

        /// <summary>
        /// Adds the application's user of that name, under the given ID.
        /// </summary>
        public Guid AddUser(string applicationName, string userName, Guid userId)
        {
            Execute("INSERT INTO aspnet_Users (ApplicationId, UserId, UserName, LoweredUserName, IsAnonymous, LastActivityDate) VALUES (@p0, @p1, @p2, @p3, 0, @p4)",
                ApplicationId(applicationName), userId, userName, userName.ToLowerInvariant(), DateTime.UtcNow);
            return userId;
        }

        public int Execute(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// The first column of the first row, null when there is no row or it holds NULL.
        /// </summary>
        public object Scalar(string sql, params object[] values)
        {
            object value = Run(sql, values, command => command.ExecuteScalar());
            return value is DBNull ? null : value;
        }

        public List<object[]> Query(string sql, params object[] values)
        {
            return Run(sql, values, command =>
            {
                List<object[]> rows = new List<object[]>();
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
                return rows;
            });
        }

        /// <summary>
        /// Runs the statement with its values as parameters @p0, @p1, … on the ambient transaction's
        /// connection, or on a connection of its own when there is no ambient transaction.
        /// </summary>
        private T Run<T>(string sql, object[] values, Func<SQLiteCommand, T> run)
        {
            SQLiteConnection connection = SqlServerTransactions.Enter(this.connectionString, sql);
            SQLiteConnection own = null;
            if (connection == null)
            {
                own = connection = new SQLiteConnection(SqlServerTransactions.NotEnlisting(this.connectionString));
                own.Open();
            }
            try
            {
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                    }
                    return run(command);
                }
            }
            finally
            {
                if (own != null)
                {
                    own.Dispose();
                }
            }
        }
    }
}
