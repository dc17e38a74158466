using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;

namespace ASKAdminLib
{
    /// <summary>
    /// This is used to check if a SQL operation error caused by record is in use or record duplicated
    /// </summary>
    public static class SqlErrorDefinition
    {
        /// <summary>
        /// Internal error code indicated that the operations failed because of record is in use.
        /// </summary>
        private const int SqlReferIntegrityErrorCode = 547;
        /// <summary>
        /// Internal error code indicated that the operation failed because of the new record duplicated
        /// </summary>
        private const int SqlDuplicateErrorCode = 2601;

        /// <summary>
        /// Check whether an error was caused by record is in use
        /// </summary>
        /// <param name="dbEx"></param>
        /// <returns></returns>
        public static bool IsRecordInUse(DbUpdateException dbEx)
        {
            // The exception is expected as EF's DbUpdateException wrapping an update exception
            // that wraps the SqlException, so exactly two levels down are inspected. A
            // SqlException nested any deeper or shallower yields false.
            bool bRet = false;

            if (dbEx.InnerException != null &&
                dbEx.InnerException.InnerException != null &&
                dbEx.InnerException.InnerException is SqlException)
            {
                SqlException sqlEx = dbEx.InnerException.InnerException as SqlException;
                if (sqlEx != null)
                {
                    //check if the sql operation failed by the reason that delete a record which has been referred
                    foreach (var item in sqlEx.Errors)
                    {
                        // Any single error in the collection with this number is enough, even if
                        // the batch also reported other errors.
                        if (((SqlError)item).Number == SqlReferIntegrityErrorCode)
                        {
                            bRet = true;
                            break;
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Check whether the error was caused by new record duplicated in database
        /// </summary>
        /// <param name="dbEx"></param>
        /// <returns></returns>
        public static bool IsDuplicateRecord(DbUpdateException dbEx)
        {
            // Same two-level unwrapping as IsRecordInUse; anything that is not a SqlException at
            // that depth returns false.
            bool bRet = false;

            if (dbEx.InnerException != null &&
                dbEx.InnerException.InnerException != null &&
                dbEx.InnerException.InnerException is SqlException)
            {
                SqlException sqlEx = dbEx.InnerException.InnerException as SqlException;
                if (sqlEx != null)
                {
                    //check if the sql operation failed by the reason that the new record duplicated an existing one
                    foreach (var item in sqlEx.Errors)
                    {
                        // Only this number is matched; a duplicate reported under any other SQL
                        // error number returns false.
                        if (((SqlError)item).Number == SqlDuplicateErrorCode)
                        {
                            bRet = true;
                            break;
                        }
                    }
                }
            }
            return bRet;
        }

    }
}
