/*
 * Checks how the SQL error classifier reads EF update failures, and how PIN status codes map to
 * message text. SqlError builds a SqlException carrying the given error numbers, and Update wraps
 * it two levels deep, as a failed SaveChanges reports it. The depth test shows that a SqlException
 * only one level down, or a non-SQL inner exception, matches neither check.
 */
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using Pritatro.CommonCPS.ResourceRepository;
using Xunit;

namespace ASKAdminLib.Tests
{
    /// <summary>
    /// Classifying EF update errors by their SQL Server error numbers.
    /// </summary>
    public class SqlErrorDefinitionTests
    {
        private static SqlException SqlError(params int[] numbers)
        {
            return SqlServerStandIn.SqlServerErrors.Create("error", numbers);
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
            // 547 is SQL Server's constraint-conflict number and counts even when another number
            // comes first. 2601 alone, the duplicate-key number, does not count as in use.
            Assert.True(SqlErrorDefinition.IsRecordInUse(Update(SqlError(3621, 547))));
            Assert.False(SqlErrorDefinition.IsRecordInUse(Update(SqlError(2601))));
        }

        [Fact]
        public void IsDuplicateRecord_OnlyForADuplicateKey()
        {
            // The duplicate check is the mirror case: 2601 matches and 547 does not.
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
            // Besides the success constant, two raw codes map to the cancel and error texts. S_OK
            // has no PIN message, so it gives null.
            Assert.Equal(Resources.Password_Cancel, StatusCode.GetCodeMsg(805339138u));
            Assert.Equal(Resources.Password_Update_Error, StatusCode.GetCodeMsg(1342210049u));
            Assert.Null(StatusCode.GetCodeMsg(StatusCode.S_OK));
        }
    }
}
