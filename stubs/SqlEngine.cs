// Stand-in engine, not a SQL Server: it runs the SQL that the project sends on SQLite files
// (Microsoft.Data.Sqlite). A server is a folder; a database is a folder inside it; each schema is
// the file <schema>.db in the database folder, attached under its name, so md.connections,
// [log].[etl_test_result] and [db].[schema].[table] resolve as on SQL Server. It supplies what
// SQLite lacks for the given T-SQL: TOP, '+' between strings, N'..', STUFF((.. FOR XML PATH('')),..),
// QUOTENAME, CHARINDEX, DB_NAME(), LIKE with [..], SUBSTRING(..) compared with a number,
// CREATE SCHEMA, and values typed from the declared column types as SqlClient gives them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace StandIn
{
    public sealed class SqlEngine : IDisposable
    {
        const RegexOptions I = RegexOptions.IgnoreCase;
        static readonly Regex Literal = new Regex(@"'(?:[^']|'')*'|--[^\n]*");
        static readonly Regex Name = new Regex(@"\[[^\]]+\]|[A-Za-z_]\w*");

        readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Regex> likes = new Dictionary<string, Regex>();
        readonly string server;

        /// <summary>The database folder.</summary>
        public string Folder { get; }
        public string Database { get; }

        /// <summary>
        /// Opens the database folder <paramref name="catalog"/> of the server folder
        /// <paramref name="dataSource"/>, or the server folder itself when no catalog is given.
        /// </summary>
        public SqlEngine(string dataSource, string catalog)
        {
            server = Path.GetFullPath(dataSource ?? "");
            Folder = string.IsNullOrEmpty(catalog) ? server : Path.Combine(server, catalog);
            if (!Directory.Exists(Folder))
            {
                throw new InvalidOperationException("Cannot open database \"" + catalog + "\": no folder " + Folder);
            }
            Database = new DirectoryInfo(Folder).Name;
            db.Open();
            foreach (string file in Directory.GetFiles(Folder, "*.db"))
            {
                Attach(file, Path.GetFileNameWithoutExtension(file));
            }
            db.CreateFunction("quotename", (string s) => s == null ? null : "[" + s.Replace("]", "]]") + "]");
            db.CreateFunction("charindex", (string find, string s) => CharIndex(find, s, 1));
            db.CreateFunction("charindex", (string find, string s, long? start) => CharIndex(find, s, start));
            db.CreateFunction("stuff", (string s, long? start, long? length, string with) => Stuff(s, start, length, with));
            db.CreateFunction("db_name", () => Database);
            // SQLite runs "x LIKE y" as like(y, x).
            db.CreateFunction("like", (string pattern, string s) => Like(pattern, s));
        }

        /// <summary>Reads "Data Source" and "Initial Catalog" from a connection string.</summary>
        public static SqlEngine Open(string connectionString)
        {
            var cs = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return new SqlEngine(Value(cs, "Data Source"), Value(cs, "Initial Catalog"));
        }

        public static string Value(DbConnectionStringBuilder cs, string key)
        {
            return cs.TryGetValue(key, out object v) ? v.ToString() : "";
        }

        public void Dispose()
        {
            db.Dispose();
        }

        /// <summary>
        /// Runs every statement of <paramref name="sql"/> and returns one table per result set.
        /// "@name" takes the parameter of that name, matched without regard to case or '@'; each
        /// "?" takes the next parameter by position.
        /// </summary>
        public List<DataTable> Execute(string sql, IList<KeyValuePair<string, object>> parameters)
        {
            var literals = new List<string>();
            string masked = Literal.Replace(sql, m =>
            {
                if (m.Value.StartsWith("--")) return " ";
                literals.Add(m.Value);
                return "\x01" + (literals.Count - 1) + "\x02";
            });
            var results = new List<DataTable>();
            int position = 0;
            foreach (string statement in Statements(masked))
            {
                Match schema = Regex.Match(statement, @"^\s*create\s+schema\s+(\S+)\s*$", I);
                if (schema.Success)
                {
                    string name = schema.Groups[1].Value.Trim('[', ']');
                    string file = Path.Combine(Folder, name + ".db");
                    if (File.Exists(file))
                    {
                        throw new InvalidOperationException("There is already a schema named '" + name + "' in the database.");
                    }
                    Attach(file, name);
                    continue;
                }
                var command = db.CreateCommand();
                string text = Regex.Replace(Translate(statement), @"\?", m => "@_" + position++);
                foreach (Match p in Regex.Matches(text, @"(?<![@\w])@(\w+)"))
                {
                    string name = p.Groups[1].Value;
                    if (command.Parameters.Contains("@" + name)) continue;
                    object value;
                    if (name.StartsWith("_") && int.TryParse(name.Substring(1), out int index))
                    {
                        value = index < parameters.Count ? parameters[index].Value : throw new InvalidOperationException("No value given for parameter " + (index + 1) + ".");
                    }
                    else
                    {
                        var found = parameters.Where(kv => string.Equals(kv.Key.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase)).ToList();
                        value = found.Count > 0 ? found[0].Value : throw new InvalidOperationException("Must declare the scalar variable \"@" + name + "\".");
                    }
                    command.Parameters.AddWithValue("@" + name, value ?? DBNull.Value);
                }
                command.CommandText = Regex.Replace(text, "\x01(\\d+)\x02", m => literals[int.Parse(m.Groups[1].Value)]);
                using (var reader = command.ExecuteReader())
                {
                    if (reader.FieldCount > 0)
                    {
                        results.Add(Load(reader));
                    }
                }
            }
            return results;
        }

        /// <summary>Adds one table per result set, as a data adapter does: Table, Table1, ...</summary>
        public static int Fill(DataSet dataSet, List<DataTable> results)
        {
            for (int i = 0; i < results.Count; i++)
            {
                results[i].TableName = i == 0 ? "Table" : "Table" + i;
                dataSet.Tables.Add(results[i]);
            }
            return results.Sum(t => t.Rows.Count);
        }

        /// <summary>Splits on ';' outside parentheses (literals are masked by then).</summary>
        static IEnumerable<string> Statements(string masked)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= masked.Length; i++)
            {
                char c = i < masked.Length ? masked[i] : ';';
                if (c == '(') depth++;
                if (c == ')') depth--;
                if (c == ';' && depth == 0)
                {
                    string statement = masked.Substring(start, i - start);
                    if (statement.Trim() != "") yield return statement;
                    start = i + 1;
                }
            }
        }

        /// <summary>T-SQL to SQLite, on a statement whose literals are masked.</summary>
        string Translate(string s)
        {
            // N'..' literals, and '+' next to a string literal concatenates.
            s = Regex.Replace(s, "(?<![\\w\\]\\)])[Nn](?=\x01)", "");
            s = Regex.Replace(s, "(\x01\\d+\x02)\\s*\\+", "$1 ||");
            s = Regex.Replace(s, "\\+\\s*(\x01\\d+\x02)", "|| $1");

            // (select x from .. for xml path('')) concatenates x over the rows.
            Match xml;
            while ((xml = Regex.Match(s, @"for\s+xml\s+path\s*\(\s*\x01(\d+)\x02\s*\)", I)).Success)
            {
                int open = Opening(s, xml.Index);
                string inner = s.Substring(open + 1, xml.Index - open - 1);
                int from = AtDepthZero(inner, @"\bfrom\b");
                Match select = Regex.Match(inner, @"^\s*select\s+", I);
                inner = "select group_concat(" + inner.Substring(select.Length, from - select.Length) + ", '') " + inner.Substring(from);
                s = s.Substring(0, open + 1) + inner + s.Substring(xml.Index + xml.Length);
            }

            // SUBSTRING(..) compared with a number compares as numbers.
            foreach (Match m in Regex.Matches(s, @"\bsubstring\s*\(", I).Cast<Match>().Reverse())
            {
                int close = Closing(s, m.Index + m.Length - 1);
                if (Regex.IsMatch(s.Substring(close + 1), @"^\s*(=|<>|!=|<=|>=|<|>)\s*-?\d"))
                {
                    s = s.Substring(0, m.Index) + "CAST(" + s.Substring(m.Index, close + 1 - m.Index) + " AS NUMERIC)" + s.Substring(close + 1);
                }
            }

            // TOP n and TOP(n) become LIMIT n.
            Match top = Regex.Match(s, @"\bselect(\s+distinct)?\s+top\s*(?:\(\s*(\d+)\s*\)|(\d+))", I);
            if (top.Success)
            {
                s = s.Substring(0, top.Index) + "select" + top.Groups[1].Value + " " + s.Substring(top.Index + top.Length)
                    + " LIMIT " + top.Groups[2].Value + top.Groups[3].Value;
            }

            // [database].[schema].[table]
            return Regex.Replace(s, @"(?<![\w\].$])(" + Name + @")\.(" + Name + @")\.(" + Name + ")", m =>
            {
                string database = m.Groups[1].Value.Trim('[', ']'), schema = m.Groups[2].Value.Trim('[', ']');
                if (string.Equals(database, Database, StringComparison.OrdinalIgnoreCase))
                {
                    return "[" + schema + "]." + m.Groups[3].Value;
                }
                string alias = database + "." + schema;
                if (!attached.Contains(alias))
                {
                    string file = Path.Combine(server, database, schema + ".db");
                    if (!File.Exists(file))
                    {
                        throw new InvalidOperationException("Invalid object name '" + m.Value + "'.");
                    }
                    Attach(file, alias);
                }
                return "[" + alias + "]." + m.Groups[3].Value;
            });
        }

        static int Opening(string s, int from)
        {
            int depth = 0;
            for (int i = from - 1; i >= 0; i--)
            {
                if (s[i] == ')') depth++;
                else if (s[i] == '(' && depth-- == 0) return i;
            }
            throw new InvalidOperationException("Incorrect syntax near 'for xml'.");
        }

        static int Closing(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            throw new InvalidOperationException("Incorrect syntax: missing ')'.");
        }

        static int AtDepthZero(string s, string pattern)
        {
            foreach (Match m in Regex.Matches(s, pattern, I))
            {
                if (s.Substring(0, m.Index).Count(c => c == '(') == s.Substring(0, m.Index).Count(c => c == ')')) return m.Index;
            }
            throw new InvalidOperationException("Incorrect syntax: no " + pattern + ".");
        }

        void Attach(string file, string name)
        {
            var attach = db.CreateCommand();
            attach.CommandText = "ATTACH DATABASE @file AS [" + name + "]";
            attach.Parameters.AddWithValue("@file", file);
            attach.ExecuteNonQuery();
            attached.Add(name);
        }

        static long? CharIndex(string find, string s, long? start)
        {
            if (find == null || s == null || start == null) return null;
            int from = (int)Math.Max(start.Value - 1, 0);
            return from > s.Length ? 0 : s.IndexOf(find, from, StringComparison.OrdinalIgnoreCase) + 1;
        }

        static string Stuff(string s, long? start, long? length, string with)
        {
            if (s == null || start == null || length == null || start < 1 || start > s.Length || length < 0) return null;
            int index = (int)start.Value - 1;
            return s.Substring(0, index) + (with ?? "") + s.Substring(Math.Min(s.Length, index + (int)length.Value));
        }

        /// <summary>T-SQL LIKE: case-insensitive, with %, _ and [..] sets.</summary>
        bool? Like(string pattern, string s)
        {
            if (pattern == null || s == null) return null;
            if (!likes.TryGetValue(pattern, out Regex regex))
            {
                var sb = new StringBuilder("^");
                for (int i = 0; i < pattern.Length; i++)
                {
                    int end = pattern[i] == '[' ? pattern.IndexOf(']', i + 2) : -1;
                    if (pattern[i] == '%') sb.Append(".*");
                    else if (pattern[i] == '_') sb.Append('.');
                    else if (end > 0)
                    {
                        sb.Append('[');
                        for (int j = i + 1; j < end; j++)
                        {
                            char c = pattern[j];
                            sb.Append(char.IsLetterOrDigit(c) || c == '-' || (c == '^' && j == i + 1) ? c.ToString() : "\\" + c);
                        }
                        sb.Append(']');
                        i = end;
                    }
                    else sb.Append(Regex.Escape(pattern[i].ToString()));
                }
                regex = likes[pattern] = new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            }
            return regex.IsMatch(s);
        }

        /// <summary>
        /// Reads a result set in full, each value typed from its column's declared type; an
        /// integer without a declared type comes back as Int32.
        /// </summary>
        static DataTable Load(SqliteDataReader reader)
        {
            var table = new DataTable();
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = reader.IsDBNull(i) ? DBNull.Value : Typed(reader.GetValue(i), reader.GetDataTypeName(i));
                }
                rows.Add(row);
            }
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                for (int n = 1; table.Columns.Contains(name); n++) name = reader.GetName(i) + n;
                var types = rows.Select(r => r[i]).Where(v => v != DBNull.Value).Select(v => v.GetType()).Distinct().ToList();
                table.Columns.Add(name, types.Count == 1 ? types[0] : typeof(object));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        static object Typed(object value, string declared)
        {
            string type = declared.Split('(')[0].Trim().ToLowerInvariant();
            var invariant = CultureInfo.InvariantCulture;
            switch (type)
            {
                case "bit": return Convert.ToBoolean(value, invariant);
                case "tinyint": return Convert.ToByte(value, invariant);
                case "smallint": return Convert.ToInt16(value, invariant);
                case "int": return Convert.ToInt32(value, invariant);
                case "bigint": return Convert.ToInt64(value, invariant);
                case "decimal": case "numeric": case "money": return Convert.ToDecimal(value, invariant);
                case "float": return Convert.ToDouble(value, invariant);
                case "datetime": case "datetime2": case "date": case "smalldatetime":
                    return value is string text ? DateTime.Parse(text, invariant) : Convert.ToDateTime(value, invariant);
                case "integer":
                    return value is long l && l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : value;
                default: return value;
            }
        }
    }
}
