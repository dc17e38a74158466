// Part of the SQL Server stand-in: SQLite's constraint errors reported as SQL Server reports them, a
// SqlException with error 547 for a foreign-key conflict and 2601 for a duplicate key, where EF puts
// the provider's exception.
using System;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Reflection;

namespace SqlServerStandIn
{
    public static class SqlServerErrors
    {
        private const int ReferenceConflict = 547;
        private const int DuplicateKey = 2601;

        /// <summary>
        /// Puts SQL Server's error in place of the SQLite constraint error that the command failed with.
        /// </summary>
        internal static void Translate<TResult>(DbCommandInterceptionContext<TResult> interceptionContext)
        {
            SQLiteException ex = interceptionContext.Exception as SQLiteException;
            if (ex == null || ((int)ex.ResultCode & 0xFF) != (int)SQLiteErrorCode.Constraint)
                return;
            if (ex.Message.Contains("FOREIGN KEY"))
                interceptionContext.Exception = Create(ex.Message, ReferenceConflict);
            else if (ex.Message.Contains("UNIQUE"))
                interceptionContext.Exception = Create(ex.Message, DuplicateKey);
        }

        /// <summary>
        /// A SqlException carrying one error per number, made through the SQL client's internal
        /// factory, as the client makes it.
        /// </summary>
        public static SqlException Create(string message, params int[] numbers)
        {
            const BindingFlags internals = BindingFlags.NonPublic | BindingFlags.Instance;
            SqlErrorCollection errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            foreach (int number in numbers)
            {
                object error = typeof(SqlError).GetConstructor(internals, null,
                    new[] { typeof(int), typeof(byte), typeof(byte), typeof(string), typeof(string), typeof(string), typeof(int), typeof(Exception) }, null)
                    .Invoke(new object[] { number, (byte)0, (byte)16, "localhost", message, "", 0, null });
                typeof(SqlErrorCollection).GetMethod("Add", internals).Invoke(errors, new[] { error });
            }
            return (SqlException)typeof(SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(SqlErrorCollection), typeof(string) }, null).Invoke(null, new object[] { errors, "" });
        }
    }
}
