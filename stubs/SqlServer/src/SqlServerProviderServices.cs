// Stands in for SQL Server under Entity Framework 6: EF6's own SqlProviderServices (manifest token
// "2008") gives the provider manifest and writes every statement, and this provider runs the
// statement on SQLite through System.Data.SQLite once SqlDialect has rewritten it.
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;
using System.Data.SQLite;

namespace SqlServerStandIn
{
    /// <summary>
    /// EF6 provider registered in the host's config under the invariant name System.Data.SQLite;
    /// EF finds it through the static Instance field.
    /// </summary>
    public sealed class SqlServerProviderServices : DbProviderServices
    {
        public static readonly SqlServerProviderServices Instance = new SqlServerProviderServices();

        private const string ManifestToken = "2008";

        /// <summary>
        /// From the first use on, every SQLite connection that opens gets the missing tables.
        /// </summary>
        static SqlServerProviderServices()
        {
            SQLiteConnection.Changed += SqlServerSchema.OnConnectionChanged;
        }

        private SqlServerProviderServices()
        {
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return ManifestToken;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(ManifestToken);
        }

        /// <summary>
        /// Takes SQL Server's command for the tree and copies it into a SQLite command: the text
        /// rewritten, the parameters with their names, types, directions and values.
        /// </summary>
        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sqlCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            SQLiteCommand command = new SQLiteCommand(SqlDialect.Rewrite(sqlCommand.CommandText));
            command.CommandType = sqlCommand.CommandType;
            foreach (DbParameter from in sqlCommand.Parameters)
            {
                // SQLite keeps no datetime2; both are stored as DateTime.
                SQLiteParameter parameter = new SQLiteParameter(from.ParameterName,
                    from.DbType == DbType.DateTime2 ? DbType.DateTime : from.DbType);
                parameter.Direction = from.Direction;
                parameter.Value = from.Value;
                command.Parameters.Add(parameter);
            }
            return CreateCommandDefinition(command);
        }
    }
}
