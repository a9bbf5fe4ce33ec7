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
        readonly List<string> schemas = new List<string>();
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
            if (!Directory.Exists(Folder) && Directory.Exists(server))
            {
                // Database names are matched without regard to case, as on SQL Server.
                Folder = Directory.GetDirectories(server).FirstOrDefault(d => Path.GetFileName(d).Equals(catalog, StringComparison.OrdinalIgnoreCase)) ?? Folder;
            }
            if (!Directory.Exists(Folder))
            {
                throw new InvalidOperationException("Cannot open database \"" + catalog + "\": no folder " + Folder);
            }
            Database = new DirectoryInfo(Folder).Name;
            db.Open();
            foreach (string file in Directory.GetFiles(Folder, "*.db").OrderBy(f => f))
            {
                Attach(file, Path.GetFileNameWithoutExtension(file));
                schemas.Add(Path.GetFileNameWithoutExtension(file));
            }
            // QUOTENAME here takes one argument and has no length limit; SQL Server also accepts a
            // quote character and returns NULL for input over 128 characters.
            db.CreateFunction("quotename", (string s) => s == null ? null : "[" + s.Replace("]", "]]") + "]");
            // CHARINDEX here always ignores case by ordinal comparison; on SQL Server, case
            // follows the collation.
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
                // Unlike SQL Server, CREATE SCHEMA takes only a name, with no AUTHORIZATION and
                // nothing after it, and makes a new <name>.db file in the database folder.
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
                    schemas.Add(name);
                    continue;
                }
                // An EXEC statement runs here as one call with a single argument. Only sp_helpdb,
                // sp_help and sp_helptext are known and any other name throws, where SQL Server
                // would run the procedure.
                Match exec = Regex.Match(statement, @"^\s*exec(?:ute)?\s+(\w+)\s+(.+?)\s*$", I | RegexOptions.Singleline);
                if (exec.Success)
                {
                    // The argument is evaluated as an expression, so it may be "?", "@x" or a literal.
                    object argument = Prepare("select " + exec.Groups[2].Value, literals, parameters, ref position).ExecuteScalar();
                    results.AddRange(Procedure(exec.Groups[1].Value, argument?.ToString() ?? ""));
                    continue;
                }
                var command = Prepare(Translate(statement), literals, parameters, ref position);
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

        /// <summary>Binds "?" by position and "@name" by name, and puts the literals back.</summary>
        SqliteCommand Prepare(string text, List<string> literals, IList<KeyValuePair<string, object>> parameters, ref int position)
        {
            var command = db.CreateCommand();
            int next = position;
            text = Regex.Replace(text, @"\?", m => "@_" + next++);
            position = next;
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
            return command;
        }

        /// <summary>The system procedures that the project calls, answered from the schema files.</summary>
        List<DataTable> Procedure(string name, string argument)
        {
            switch (name.ToLowerInvariant())
            {
                case "sp_helpdb":
                    string folder = Path.Combine(server, argument);
                    if (!Directory.Exists(folder))
                    {
                        throw new InvalidOperationException("The database '" + argument + "' does not exist.");
                    }
                    var files = Directory.GetFiles(folder, "*.db").OrderBy(f => f).Select(f => new FileInfo(f)).ToList();
                    var databases = Directory.GetDirectories(server).OrderBy(d => d).ToList();
                    var invariant = CultureInfo.InvariantCulture;
                    // Most sp_helpdb values are fixed here. Owner is the current OS user, status
                    // and compatibility level 150 are constant, and dbid is the folder's position
                    // among the server's sorted folders. Every schema file is reported as a
                    // PRIMARY file with Unlimited max size and 64 KB growth, whereas SQL Server
                    // reports the database's real settings.
                    return new List<DataTable>
                    {
                        Table("name,db_size,owner,dbid,created,status,compatibility_level", new[] { new object[] {
                            new DirectoryInfo(folder).Name, string.Format(invariant, "{0,10:0.00} MB", files.Sum(f => f.Length) / 1048576.0),
                            Environment.UserName, databases.FindIndex(d => Path.GetFileName(d).Equals(argument, StringComparison.OrdinalIgnoreCase)) + 1,
                            Directory.GetCreationTime(folder).ToString("MMM d yyyy", invariant), "Status=ONLINE, Updateability=READ_WRITE", 150 } }),
                        Table("name,fileid,filename,filegroup,size,maxsize,growth,usage", files.Select((f, i) => new object[] {
                            Path.GetFileNameWithoutExtension(f.Name), i + 1, f.FullName, "PRIMARY", f.Length / 1024 + " KB", "Unlimited", "64 KB", "data only" }))
                    };
                case "sp_help":
                    string[] object_ = Object(argument, "'table', 'view'");
                    var columns = db.CreateCommand();
                    columns.CommandText = "SELECT name, type, \"notnull\", hidden FROM pragma_table_xinfo(@name, @schema)";
                    columns.Parameters.AddWithValue("@name", object_[1]);
                    columns.Parameters.AddWithValue("@schema", object_[0]);
                    var rows = new List<object[]>();
                    using (var reader = columns.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rows.Add(new object[] { reader.GetString(0) }.Concat(ColumnType(reader.GetString(1), reader.GetInt64(2) == 1, reader.GetInt64(3) > 0)).ToArray());
                        }
                    }
                    // sp_help here returns two result sets, the object and its columns, where SQL
                    // Server adds more, such as identity, indexes and constraints.
                    // Created_datetime is the creation time of the schema file, so it is shared by
                    // every object in that schema.
                    return new List<DataTable>
                    {
                        Table("Name,Owner,Type,Created_datetime", new[] { new object[] { object_[1], object_[0],
                            object_[2] == "view" ? "view" : "user table", File.GetCreationTime(Path.Combine(Folder, object_[0] + ".db")) } }),
                        Table("Column_name,Type,Computed,Length,Prec,Scale,Nullable,TrimTrailingBlanks,FixedLenNullInSource,Collation", rows)
                    };
                case "sp_helptext":
                    string[] view = Object(argument, "'view'");
                    // Lines are split on '\n' only, with no width limit; SQL Server returns the
                    // text in rows of at most 255 characters.
                    return new List<DataTable> { Table("Text", view[3].Split('\n').Select(line => new object[] { line.TrimEnd('\r') })) };
                default:
                    throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
            }
        }

        /// <summary>Schema, name, type and SQL of "schema.name" (dbo when no schema is given).</summary>
        string[] Object(string name, string types)
        {
            int dot = name.IndexOf('.');
            string schema = dot < 0 ? "dbo" : name.Substring(0, dot).Trim('[', ']');
            name = name.Substring(dot + 1).Trim('[', ']');
            var find = db.CreateCommand();
            find.CommandText = "SELECT name, type, sql FROM [" + schema + "].sqlite_master WHERE name = @name COLLATE NOCASE AND type IN (" + types + ")";
            find.Parameters.AddWithValue("@name", name);
            using (var reader = attached.Contains(schema) ? find.ExecuteReader() : null)
            {
                if (reader == null || !reader.Read())
                {
                    throw new InvalidOperationException("The object '" + schema + "." + name + "' does not exist in database '" + Database + "' or is invalid for this operation.");
                }
                return new[] { schema, reader.GetString(0), reader.GetString(1), reader.GetString(2) };
            }
        }

        /// <summary>Type, Computed, Length, Prec, Scale, Nullable, TrimTrailingBlanks, FixedLenNullInSource and Collation of a declared type, as sp_help gives them.</summary>
        static object[] ColumnType(string declared, bool notNull, bool computed)
        {
            Match m = Regex.Match(declared.ToLowerInvariant(), @"^\s*(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?");
            string type = m.Groups[1].Value;
            int size = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
            int scale = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
            bool text = type.EndsWith("char") || type.EndsWith("binary");
            object length = "", prec = "     ", scale_ = "     ";
            switch (type)
            {
                case "tinyint": length = 1; prec = "3"; scale_ = "0"; break;
                case "smallint": length = 2; prec = "5"; scale_ = "0"; break;
                case "int": length = 4; prec = "10"; scale_ = "0"; break;
                case "bigint": length = 8; prec = "19"; scale_ = "0"; break;
                case "bit": length = 1; break;
                case "money": length = 8; prec = "19"; scale_ = "4"; break;
                case "float": length = 8; prec = "53"; break;
                case "date": length = 3; break;
                case "datetime": length = 8; break;
                case "decimal": case "numeric":
                    int p = size == 0 ? 18 : size;
                    length = p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17; prec = p.ToString(); scale_ = scale.ToString(); break;
                default:
                    if (text) length = type.StartsWith("n") ? 2 * size : size;
                    break;
            }
            // Collation is the literal "BINARY" for char types and null otherwise, where SQL
            // Server gives the column's collation name. TrimTrailingBlanks and
            // FixedLenNullInSource are always "no" for char and binary types.
            return new object[] { type, computed ? "yes" : "no", length, prec, scale_, notNull ? "no" : "yes",
                text ? "no" : "(n/a)", text ? "no" : "(n/a)", text && !type.EndsWith("binary") ? "BINARY" : DBNull.Value };
        }

        static DataTable Table(string columns, IEnumerable<object[]> rows)
        {
            var table = new DataTable();
            foreach (string column in columns.Split(','))
            {
                table.Columns.Add(column, typeof(object));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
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
            // Only the first TOP in the statement is rewritten, and its LIMIT is appended to the
            // end of the whole statement. SQL Server applies TOP to the select it belongs to, so a
            // TOP inside a subquery or before a UNION behaves differently here.
            if (top.Success)
            {
                s = s.Substring(0, top.Index) + "select" + top.Groups[1].Value + " " + s.Substring(top.Index + top.Length)
                    + " LIMIT " + top.Groups[2].Value + top.Groups[3].Value;
            }

            // $SYSTEM.x (Analysis Services' schema rowsets) is the schema file $SYSTEM.db.
            s = Regex.Replace(s, @"(?<![\w.])\$system\.", "[$SYSTEM].", I);

            // INFORMATION_SCHEMA.TABLES from the schema files, unless the database has that schema.
            if (!attached.Contains("INFORMATION_SCHEMA"))
            {
                // Only INFORMATION_SCHEMA.TABLES is supplied, with four columns; other
                // INFORMATION_SCHEMA views are not rewritten.
                s = Regex.Replace(s, @"(?<![\w.])\[?information_schema\]?\s*\.\s*\[?tables\]?(?![\w\]])", m =>
                {
                    string tables = string.Join(" UNION ALL ", schemas.Select(schema => "SELECT '" + Database.Replace("'", "''") + "' AS TABLE_CATALOG, '" + schema
                        + "' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM [" + schema
                        + "].sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'"));
                    return "(" + (tables == "" ? "SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, NULL AS TABLE_NAME, NULL AS TABLE_TYPE WHERE 0" : tables) + ")";
                }, I);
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
                // The pattern always matches without regard to case, whatever collation SQL Server
                // would apply to the column.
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
