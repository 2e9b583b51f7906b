// Part of the stand-in for the Lanrivo ERP host (see ErpHost.cs): it takes the T-SQL that the add-in sends,
// as written, and runs it on SQLite. Values always go in as bound parameters :1, :2 ..., never pasted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace LanrivoErp
{
    internal static class TSql
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>
        /// Runs one statement, or the chosen branch of "IF [NOT] EXISTS(query) ... [ELSE ...]". A query
        /// fills result; the return value is the number of rows changed.
        /// </summary>
        public static int Run(SqliteConnection db, string sql, object[] args, out Table result)
        {
            result = null;
            sql = sql.Trim();
            Match test = Regex.Match(sql, @"^IF\s+(NOT\s+)?EXISTS\s*\(", Options);
            if (!test.Success)
                return RunStatement(db, sql, args, out result);

            int close = Closing(sql, test.Length - 1);
            Table found;
            RunStatement(db, "SELECT EXISTS(" + sql.Substring(test.Length, close - test.Length) + ")", args, out found);
            bool condition = Convert.ToInt64(found.Rows[0].Values.Values.First()) != 0 ^ test.Groups[1].Success;

            string rest = sql.Substring(close + 1).Trim(), then = rest, otherwise = null;
            Match block = Regex.Match(rest, @"^BEGIN\s+(.*?)\s*\bEND\b\s*(?:ELSE\s+(.*))?$", Options);
            if (block.Success)
            {
                then = block.Groups[1].Value;
                otherwise = block.Groups[2].Success ? block.Groups[2].Value : null;
            }
            string branch = condition ? then : otherwise;
            return branch == null ? 0 : Run(db, branch, args, out result);
        }

        /// <summary>
        /// The position of the parenthesis that closes the one at open, quoted text skipped.
        /// </summary>
        private static int Closing(string sql, int open)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = open; i < sql.Length; i++)
            {
                if (sql[i] == '\'') quoted = !quoted;
                else if (!quoted && sql[i] == '(') depth++;
                else if (!quoted && sql[i] == ')' && --depth == 0) return i;
            }
            throw new Exception("Unbalanced parentheses in: " + sql);
        }

        private static int RunStatement(SqliteConnection db, string sql, object[] args, out Table result)
        {
            result = null;
            Match alter = Regex.Match(sql, @"^ALTER\s+TABLE\s+(\S+)\s+(ADD|ALTER\s+COLUMN)\s+(.*?)[\s;]*$", Options);
            if (alter.Success)
            {
                // SQLite types are not fixed, so ALTER COLUMN has nothing to do; ADD takes one column at a time.
                if (!alter.Groups[2].Value.StartsWith("ADD", StringComparison.OrdinalIgnoreCase))
                    return 0;
                foreach (string column in Regex.Split(alter.Groups[3].Value, @",(?=\s*\[)"))
                    Execute(db, "ALTER TABLE " + alter.Groups[1].Value + " ADD COLUMN " + Types(column), args);
                return 0;
            }
            if (Regex.IsMatch(sql, @"^CREATE\s+TABLE", Options))
            {
                sql = Regex.Replace(sql, @",\s*CONSTRAINT\s*\[?\w+\]?\s*PRIMARY\s+KEY\s+CLUSTERED\s*\([^)]*\)\s*WITH\s*\([^)]*\)\s*ON\s*\[PRIMARY\]", "", Options);
                sql = Regex.Replace(sql, @"\)\s*ON\s*\[PRIMARY\]", ")", Options);
                sql = Regex.Replace(sql, @"\[int\]\s*IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s*NOT\s+NULL", "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
                return Execute(db, Types(sql), args);
            }

            sql = Regex.Replace(sql, @"\bsysobjects\b", "sqlite_master", Options);
            sql = Regex.Replace(sql, @"\blen\s*\(", "length(", Options);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "ifnull(", Options);
            sql = Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "datetime('now', 'localtime')", Options);
            sql = DateDiff(sql);
            // + next to a quoted string joins strings.
            sql = Regex.Replace(sql, @"\+(?=\s*')|(?<='(?:[^']|'')*'\s*)\+", "||");
            Match top = Regex.Match(sql, @"^SELECT\s+(DISTINCT\s+)?TOP\s+(\d+)\s+", Options);
            if (top.Success)
                sql = "SELECT " + top.Groups[1].Value + sql.Substring(top.Length).TrimEnd(' ', ';') + " LIMIT " + top.Groups[2].Value;

            if (!Regex.IsMatch(sql, @"^(SELECT|PRAGMA)\b", Options))
                return Execute(db, sql, args);
            using (SqliteCommand command = Command(db, sql, args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                result = new Table(null, Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList());
                while (reader.Read())
                    result.Rows.Add(new Row(result.Columns.Select((name, i) => new KeyValuePair<string, object>(name, reader.GetValue(i)))));
                result.Pos = result.Rows.Count > 0 ? 0 : -1;
            }
            return 0;
        }

        /// <summary>
        /// DATEDIFF(day, a, b) counts, as SQL Server does, the day boundaries from a to b: b's date less a's.
        /// </summary>
        private static string DateDiff(string sql)
        {
            Match diff;
            while ((diff = Regex.Match(sql, @"\bDATEDIFF\s*\(\s*(?:day|dd|d)\s*,", Options)).Success)
            {
                int start = diff.Index + diff.Length, close = Closing(sql, sql.IndexOf('(', diff.Index)), comma = start;
                for (int depth = 0; sql[comma] != ',' || depth > 0; comma++)
                    depth += sql[comma] == '(' ? 1 : sql[comma] == ')' ? -1 : 0;
                sql = sql.Substring(0, diff.Index) + "CAST(julianday(date(" + sql.Substring(comma + 1, close - comma - 1) +
                    ")) - julianday(date(" + sql.Substring(start, comma - start) + ")) AS INTEGER)" + sql.Substring(close + 1);
            }
            return sql;
        }

        /// <summary>
        /// [int], [varchar] ... lose their brackets so that SQLite knows the type.
        /// </summary>
        private static string Types(string ddl)
        {
            return Regex.Replace(ddl, @"\[(int|smallint|varchar|nvarchar|datetime|uniqueidentifier)\]", "$1", Options);
        }

        public static int Execute(SqliteConnection db, string sql, object[] args)
        {
            using (SqliteCommand command = Command(db, sql, args))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Binds :N to the Nth value, for each :N that stands outside quoted text.
        /// </summary>
        public static SqliteCommand Command(SqliteConnection db, string sql, object[] args)
        {
            SqliteCommand command = db.CreateCommand();
            command.CommandText = sql;
            foreach (Match m in Regex.Matches(sql, @"'(?:[^']|'')*'|:(\d+)\b"))
            {
                string name = ":" + m.Groups[1].Value;
                if (m.Groups[1].Success && !command.Parameters.Contains(name))
                    command.Parameters.Add(new SqliteParameter(name, Value(args[int.Parse(m.Groups[1].Value) - 1])));
            }
            return command;
        }

        public static object Value(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Enum) return Convert.ToInt64(value);
            return value;
        }
    }
}
