// Stands in for SQL Server's transactions that span several connections. SQL Server lets every
// connection enlisted in one System.Transactions transaction see and add to the same work, and lets
// a transaction started apart (RequiresNew) write beside one still open; a SQLite file takes one
// writer at a time. So all the statements run under one ambient transaction go through one SQLite
// connection per database, which begins writing at its first statement that writes and commits or
// rolls back with the transaction; a transaction started apart while one on the same thread is
// writing runs inside that one as a savepoint.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Transactions;

namespace SqlServerStandIn
{
    internal static class SqlServerTransactions
    {
        private static readonly Dictionary<string, Shared> Connections = new Dictionary<string, Shared>();
        private static int savepoints;

        /// <summary>
        /// The connection that runs the statements of the ambient transaction on this database (null
        /// with no ambient transaction); it begins writing when the statement writes.
        /// </summary>
        public static SQLiteConnection Enter(string connectionString, string commandText)
        {
            Transaction transaction = Transaction.Current;
            if (transaction == null)
            {
                return null;
            }
            connectionString = NotEnlisting(connectionString);
            string key = transaction.TransactionInformation.LocalIdentifier + "|" + connectionString;
            Shared shared;
            lock (Connections)
            {
                if (!Connections.TryGetValue(key, out shared))
                {
                    Shared writer = Connections.Values.LastOrDefault(s => s.Writing && s.ConnectionString == connectionString
                        && s.Thread == Thread.CurrentThread.ManagedThreadId);
                    shared = new Shared(key, connectionString, writer);
                    Connections.Add(key, shared);
                    transaction.EnlistVolatile(shared, EnlistmentOptions.None);
                }
            }
            // Reads before the first write run in SQLite's autocommit mode, and the transaction's
            // isolation level is never read, so nothing they read stays locked. Under SQL Server,
            // the Serializable level that TransactionScope uses by default keeps what was read
            // locked until the transaction ends.
            if (!shared.Writing && !commandText.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                // BEGIN IMMEDIATE takes SQLite's write lock on the whole database file, so any
                // other connection that writes to it waits or fails as busy until this transaction
                // ends, where SQL Server locks by row.
                shared.BeginWrite();
            }
            return shared.Connection;
        }

        /// <summary>
        /// A connection string whose connections stay out of ambient transactions, which Enter runs
        /// itself.
        /// </summary>
        public static string NotEnlisting(string connectionString)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder(connectionString);
            builder.Enlist = false;
            return builder.ConnectionString;
        }

        private sealed class Shared : IEnlistmentNotification
        {
            private readonly string key;
            private readonly Shared outer;
            private readonly string savepoint;

            public Shared(string key, string connectionString, Shared outer)
            {
                this.key = key;
                this.outer = outer;
                ConnectionString = connectionString;
                Thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                if (outer != null)
                {
                    // A transaction started apart becomes only a savepoint of the one writing on
                    // this thread. Its commit is a RELEASE that lasts only if the outer
                    // transaction commits, the outer one's rollback undoes it, and its reads see
                    // the outer one's uncommitted rows; under SQL Server a RequiresNew transaction
                    // commits on its own.
                    this.savepoint = "s" + Interlocked.Increment(ref savepoints);
                    Connection = outer.Connection;
                }
                else
                {
                    Connection = new SQLiteConnection(connectionString);
                    Connection.Open();
                }
            }

            public string ConnectionString { get; private set; }

            public int Thread { get; private set; }

            public SQLiteConnection Connection { get; private set; }

            public bool Writing { get; private set; }

            public void BeginWrite()
            {
                Run(this.outer == null ? "BEGIN IMMEDIATE" : "SAVEPOINT " + this.savepoint);
                Writing = true;
            }

            public void Prepare(PreparingEnlistment preparingEnlistment)
            {
                preparingEnlistment.Prepared();
            }

            public void Commit(Enlistment enlistment)
            {
                End(this.outer == null ? "COMMIT" : "RELEASE " + this.savepoint);
                enlistment.Done();
            }

            public void Rollback(Enlistment enlistment)
            {
                End(this.outer == null ? "ROLLBACK" : "ROLLBACK TO " + this.savepoint + "; RELEASE " + this.savepoint);
                enlistment.Done();
            }

            public void InDoubt(Enlistment enlistment)
            {
                Rollback(enlistment);
            }

            private void End(string sql)
            {
                lock (Connections)
                {
                    Connections.Remove(this.key);
                }
                if (Writing)
                {
                    Run(sql);
                }
                if (this.outer == null)
                {
                    Connection.Dispose();
                }
            }

            private void Run(string sql)
            {
                using (SQLiteCommand command = new SQLiteCommand(sql, Connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// Keeps EF's own connections out of ambient transactions and sends the statements that EF runs
    /// under one to the connection SqlServerTransactions keeps for it; a constraint error comes back
    /// as SQL Server's.
    /// </summary>
    internal sealed class SqlServerTransactionInterceptor : IDbConnectionInterceptor, IDbCommandInterceptor
    {
        public void Opening(DbConnection connection, DbConnectionInterceptionContext interceptionContext)
        {
            connection.ConnectionString = SqlServerTransactions.NotEnlisting(connection.ConnectionString);
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            Redirect(command);
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Redirect(command);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            Redirect(command);
        }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            SqlServerErrors.Translate(interceptionContext);
        }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            SqlServerErrors.Translate(interceptionContext);
        }

        private static void Redirect(DbCommand command)
        {
            SQLiteConnection shared = SqlServerTransactions.Enter(command.Connection.ConnectionString, command.CommandText);
            if (shared != null)
            {
                command.Transaction = null;
                command.Connection = shared;
            }
        }

        #region Nothing to do

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
        public void BeganTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext) { }
        public void BeginningTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext) { }
        public void Closed(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void Closing(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void ConnectionStringGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void ConnectionStringGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void ConnectionStringSet(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext) { }
        public void ConnectionStringSetting(DbConnection connection, DbConnectionPropertyInterceptionContext<string> interceptionContext) { }
        public void ConnectionTimeoutGetting(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext) { }
        public void ConnectionTimeoutGot(DbConnection connection, DbConnectionInterceptionContext<int> interceptionContext) { }
        public void DatabaseGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void DatabaseGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void DataSourceGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void DataSourceGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void Disposed(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void Disposing(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void EnlistedTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext) { }
        public void EnlistingTransaction(DbConnection connection, EnlistTransactionInterceptionContext interceptionContext) { }
        public void Opened(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public void ServerVersionGetting(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void ServerVersionGot(DbConnection connection, DbConnectionInterceptionContext<string> interceptionContext) { }
        public void StateGetting(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext) { }
        public void StateGot(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> interceptionContext) { }

        #endregion
    }
}
