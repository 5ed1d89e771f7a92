// Stand-in for the host platform's DBUtils, and MariaDB in the place of SQL Server: each statement runs on
// MariaDB (connection string from WELTETRA_DB, by default the database that stubs/db.sh starts on this
// machine) after the few T-SQL forms that MariaDB lacks are rewritten.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Kingdee.BOS.App.Data
{
    public static class DBUtils
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("WELTETRA_DB")
            ?? "Server=localhost;Database=weltetra;User ID=weltetra;Password=weltetra";

        // a quoted string, a comment, a word (with dots), white space or one other character
        private static readonly Regex Token = new Regex(@"'(?:[^']|'')*'|--[^\n]*|/\*[\s\S]*?\*/|[\w.]+|\s+|[\s\S]");

        private static readonly string[] Calls = { "CONVERT", "DATEADD", "DATEDIFF", "SUBSTRING" };

        public static DataSet ExecuteDataSet(Context ctx, string sql)
        {
            var ds = new DataSet();
            using (var connection = Open())
            {
                new MySqlDataAdapter(new MySqlCommand(ToMariaDb(sql, true), connection)).Fill(ds);
            }
            return ds;
        }

        public static int Execute(Context ctx, string sql)
        {
            // SQL Server runs an empty batch as nothing
            if (string.IsNullOrWhiteSpace(sql))
            {
                return 0;
            }
            using (var connection = Open())
            {
                return new MySqlCommand(ToMariaDb(sql, true), connection).ExecuteNonQuery();
            }
        }

        private static MySqlConnection Open()
        {
            var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',PIPES_AS_CONCAT')", connection).ExecuteNonQuery();
            return connection;
        }

        /// <summary>Rewrites the T-SQL forms of the reports that MariaDB lacks; the rest stays as it is.</summary>
        private static string ToMariaDb(string sql, bool top)
        {
            var t = Token.Matches(sql).Select(m => m.Value).ToList();
            var sb = new StringBuilder();
            string into = null;
            int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                string w = t[i], u = w.ToUpperInvariant();
                int next = Next(t, i);
                if (next < t.Count && t[next] == "(" && Calls.Contains(u))
                {
                    sb.Append(Call(u, Args(t, next, out i)));
                    continue;
                }
                if (top && depth == 0 && u == "INTO" && next < t.Count)
                {
                    into = t[next];
                    i = next;
                    continue;
                }
                if (w.StartsWith("--")) w = "-- " + w.Substring(2);
                else if (u == "MASTER.DBO.SPT_VALUES") w = "spt_values";
                else if (u == "YEAR_MONTH") w = "`" + w + "`";
                else if (u == "NUMERIC") w = "decimal";
                else if (w == "+" && next < t.Count && t[next].StartsWith("'")) w = "||";
                else if (w == "(") depth++;
                else if (w == ")") depth--;
                sb.Append(w);
            }
            return into == null ? sb.ToString() : "CREATE TABLE " + into + " AS " + sb;
        }

        private static int Next(List<string> t, int i)
        {
            i++;
            while (i < t.Count && string.IsNullOrWhiteSpace(t[i])) i++;
            return i;
        }

        /// <summary>The rewritten arguments of the call whose "(" is t[open]; end is set to its ")".</summary>
        private static List<string> Args(List<string> t, int open, out int end)
        {
            var args = new List<string>();
            var arg = new StringBuilder();
            int depth = 0;
            for (end = open; end < t.Count; end++)
            {
                string w = t[end];
                if (w == "(" && depth++ == 0) continue;
                if (w == ")" && --depth == 0) break;
                if (w == "," && depth == 1)
                {
                    args.Add(ToMariaDb(arg.ToString(), false).Trim());
                    arg.Clear();
                    continue;
                }
                arg.Append(w);
            }
            args.Add(ToMariaDb(arg.ToString(), false).Trim());
            return args;
        }

        private static string Call(string name, List<string> a)
        {
            switch (name)
            {
                case "CONVERT":
                    // CONVERT(varchar(n), e[, style]) or CONVERT(datetime, e[, style]); style 120 is MariaDB's own text
                    var n = Regex.Match(a[0], @"\((\d+)\)");
                    return n.Success ? "LEFT(CAST(" + a[1] + " AS CHAR), " + n.Groups[1].Value + ")" : "CAST(" + a[1] + " AS DATETIME)";
                case "DATEADD":
                    return "DATE_ADD(" + a[2] + ", INTERVAL " + a[1] + " " + a[0] + ")";
                case "DATEDIFF":
                    // T-SQL counts the month boundaries crossed
                    return "PERIOD_DIFF(DATE_FORMAT(" + a[2] + ",'%Y%m'), DATE_FORMAT(" + a[1] + ",'%Y%m'))";
                default:
                    // T-SQL keeps the characters from 1 to start+length-1 when start is below 1
                    return "SUBSTRING(" + a[0] + ", GREATEST(" + a[1] + ",1), " + a[2] + " + LEAST(" + a[1] + ",1) - 1)";
            }
        }
    }
}
