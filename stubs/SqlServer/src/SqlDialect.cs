// Stands in for SQL Server's dialect: turns a statement written for SQL Server 2008 by EF6 into
// one that SQLite runs with the same meaning.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class SqlDialect
    {
        /// <summary>
        /// Rewrites outside string literals only: drops the dbo schema and "(max)", adds the INTO and
        /// FROM that SQLite needs after INSERT and DELETE, drops the N of Unicode literals, spells
        /// COUNT_BIG as COUNT and moves each TOP (n) to a LIMIT n. A Guid constant stays text, as
        /// Guids are stored (BinaryGUID=False): SQLite would make a number of it.
        /// </summary>
        public static string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"cast\(('[^']*') as uniqueidentifier\)", "$1");
            // Odd parts are the literals, kept as they are.
            string[] parts = Regex.Split(sql, "('(?:[^']|'')*')");
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (i % 2 == 0)
                {
                    part = part.Replace("[dbo].", string.Empty).Replace("(max)", string.Empty).Replace("COUNT_BIG(", "COUNT(");
                    part = Regex.Replace(part, @"\bINSERT (?!INTO )", "INSERT INTO ");
                    part = Regex.Replace(part, @"\bDELETE (?!FROM )", "DELETE FROM ");
                    if (i + 1 < parts.Length)
                    {
                        part = Regex.Replace(part, @"\bN$", string.Empty);
                    }
                }
                text.Append(part);
            }
            return MoveTop(text.ToString());
        }

        /// <summary>
        /// SELECT [DISTINCT] TOP (n) … becomes SELECT [DISTINCT] … LIMIT n, the LIMIT going where that
        /// SELECT ends: at the parenthesis that closes around it, or at the end of the statement.
        /// </summary>
        private static string MoveTop(string sql)
        {
            Match top;
            while ((top = Regex.Match(sql, @"\bTOP \(([^)]*)\) ")).Success)
            {
                sql = sql.Remove(top.Index, top.Length);
                sql = sql.Insert(EndOfSelect(sql, top.Index), " LIMIT " + top.Groups[1].Value);
            }
            return sql;
        }

        private static int EndOfSelect(string sql, int start)
        {
            int depth = 0;
            for (int i = start; i < sql.Length; i++)
            {
                switch (sql[i])
                {
                    case '\'':
                        i = sql.IndexOf('\'', i + 1);
                        break;
                    case '[':
                        i = sql.IndexOf(']', i + 1);
                        break;
                    case '(':
                        depth++;
                        break;
                    case ')':
                        if (depth == 0)
                        {
                            return i;
                        }
                        depth--;
                        break;
                }
            }
            return sql.Length;
        }
    }
}
