// Stands in for the Jet OLE DB engine: turns the Jet SQL (and the Oracle forms the code also
// sends) into SQLite SQL. Values in quotes are left as they are.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace OleDbStandIn
{
    /// <summary>
    /// Translates the dialect: TOP n and ROWNUM &lt;= n become LIMIT n, #date# and to_timestamp()
    /// literals become SQLite date text, UCASE becomes UPPER, IsNull(x) becomes (x IS NULL),
    /// "Delete * FROM" becomes "DELETE FROM", Jet's "AUTOINCREMENT PRIMARY KEY" column becomes an
    /// INTEGER PRIMARY KEY AUTOINCREMENT, and ? markers become numbered parameters.
    /// </summary>
    public static class JetSql
    {
        private static readonly string[] DateFormats = { "MM/dd/yyyy HH:mm:ss", "M/d/yyyy H:mm:ss", "MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" };

        public const string ParameterPrefix = "@oledb";

        /// <summary>
        /// The SQLite form of sql; markers counts the ? parameter markers.
        /// </summary>
        public static string Translate(string sql, out int markers)
        {
            markers = 0;
            string limit = null;
            sql = Regex.Replace(sql, @"to_timestamp\s*\(\s*'([^']*)'\s*,\s*'[^']*'\s*\)", m => "'" + IsoDate(m.Groups[1].Value) + "'", RegexOptions.IgnoreCase);
            var top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                limit = top.Groups[1].Value;
                sql = "SELECT " + sql.Substring(top.Length);
            }

            var parts = sql.Split('\'');
            var result = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                {
                    result.Append('\'');
                }
                if (i % 2 == 1)
                {
                    result.Append(parts[i]);
                    continue;
                }
                string part = parts[i];
                part = Regex.Replace(part, @"#\s*([^#]+?)\s*#", m => "'" + IsoDate(m.Groups[1].Value) + "'");
                part = Regex.Replace(part, @"\bWHERE\s+ROWNUM\s*<=\s*(\d+)", " LIMIT $1", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bUCASE\s*\(", "UPPER(", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bIsNull\s*\(([^()]*)\)", "($1 IS NULL)", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bDELETE\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bAUTOINCREMENT\s+PRIMARY\s+KEY\b", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
                int count = markers;
                part = Regex.Replace(part, @"\?", m => ParameterPrefix + (count++).ToString(CultureInfo.InvariantCulture));
                markers = count;
                result.Append(part);
            }
            sql = result.ToString();
            return limit == null ? sql : sql.TrimEnd() + " LIMIT " + limit;
        }

        private static string IsoDate(string text)
        {
            DateTime value;
            if (!DateTime.TryParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                throw new OleDbException("Syntax error in date in query expression '#" + text + "#'.", null);
            }
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
