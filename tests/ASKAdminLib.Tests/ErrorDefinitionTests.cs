using System;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Reflection;
using Pritatro.CommonCPS.ResourceRepository;
using Xunit;

namespace ASKAdminLib.Tests
{
    /// <summary>
    /// Classifying EF update errors by their SQL Server error numbers.
    /// </summary>
    public class SqlErrorDefinitionTests
    {
        /// <summary>
        /// A SqlException carrying the given error numbers, made through the library's internal
        /// factory as the SQL client makes it.
        /// </summary>
        private static SqlException SqlError(params int[] numbers)
        {
            const BindingFlags internals = BindingFlags.NonPublic | BindingFlags.Instance;
            SqlErrorCollection errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            foreach (int number in numbers)
            {
                object error = typeof(SqlError).GetConstructor(internals, null,
                    new[] { typeof(int), typeof(byte), typeof(byte), typeof(string), typeof(string), typeof(string), typeof(int), typeof(Exception) }, null)
                    .Invoke(new object[] { number, (byte)0, (byte)16, "server", "error " + number, "", 0, null });
                typeof(SqlErrorCollection).GetMethod("Add", internals).Invoke(errors, new[] { error });
            }
            return (SqlException)typeof(SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(SqlErrorCollection), typeof(string) }, null).Invoke(null, new object[] { errors, "" });
        }

        /// <summary>
        /// The error as EF reports a failed SaveChanges: the SqlException two levels down.
        /// </summary>
        private static DbUpdateException Update(Exception sqlEx)
        {
            return new DbUpdateException("update failed", new UpdateException("statement failed", sqlEx));
        }

        [Fact]
        public void IsRecordInUse_OnlyForAReferenceConflict()
        {
            Assert.True(SqlErrorDefinition.IsRecordInUse(Update(SqlError(3621, 547))));
            Assert.False(SqlErrorDefinition.IsRecordInUse(Update(SqlError(2601))));
        }

        [Fact]
        public void IsDuplicateRecord_OnlyForADuplicateKey()
        {
            Assert.True(SqlErrorDefinition.IsDuplicateRecord(Update(SqlError(2601))));
            Assert.False(SqlErrorDefinition.IsDuplicateRecord(Update(SqlError(547))));
        }

        [Fact]
        public void SqlErrorAtAnotherDepth_IsNeitherInUseNorDuplicate()
        {
            DbUpdateException oneLevel = new DbUpdateException("update failed", SqlError(547, 2601));
            DbUpdateException otherError = Update(new InvalidOperationException());

            Assert.False(SqlErrorDefinition.IsRecordInUse(oneLevel));
            Assert.False(SqlErrorDefinition.IsDuplicateRecord(oneLevel));
            Assert.False(SqlErrorDefinition.IsRecordInUse(otherError));
        }
    }

    /// <summary>
    /// PIN status codes turned into text.
    /// </summary>
    public class StatusCodeTests
    {
        [Fact]
        public void GetCodeMsg_NamesThePinCodes_NullForOthers()
        {
            Assert.Equal(Resources.Password_Update_Success, StatusCode.GetCodeMsg(StatusCode.E_SET_PIN_SUCCESS));
            Assert.Equal(Resources.Password_Cancel, StatusCode.GetCodeMsg(805339138u));
            Assert.Equal(Resources.Password_Update_Error, StatusCode.GetCodeMsg(1342210049u));
            Assert.Null(StatusCode.GetCodeMsg(StatusCode.S_OK));
        }
    }
}
