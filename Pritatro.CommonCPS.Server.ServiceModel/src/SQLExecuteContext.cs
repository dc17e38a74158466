using System;
using System.Collections.Generic;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    public class SQLExecuteContext
    {
        /// <summary>
        /// string to executed
        /// </summary>
        public String SQL { get; set; }
        /// <summary>
        /// the params in string
        /// </summary>
        public List<System.Data.SqlClient.SqlParameter> Params { get; set; }

        /// <summary>
        /// Leaves SQL and Params null until set by the caller.
        /// </summary>
        public SQLExecuteContext()
        {

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sql"></param>
        public SQLExecuteContext(string sql)
        {
            SQL = sql;
        }
        /// <summary>
        /// The list is stored as given, so later changes by the caller show up here.
        /// </summary>
        public SQLExecuteContext(string sql, List<System.Data.SqlClient.SqlParameter> param)
        {
            SQL = sql;
            // Params stays null when no parameters are passed; executors must allow for that.
            Params = param;
        }
    }
}
