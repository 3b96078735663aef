// Stand-in for Microsoft SQL Server: one SQLite file per database, with the T-SQL column types, procedures and functions beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class Database : IDisposable
    {
        private static readonly object FileLock = new object();
        private static int schemaVersion;

        public readonly string Name;
        public readonly SqliteConnection Conn;
        private Dictionary<string, Dictionary<string, string>> types;
        private int typesVersion = -1;

        private Database(string name, string path)
        {
            Name = name;
            Conn = new SqliteConnection("Data Source=" + path + ";Pooling=False;Default Timeout=30");
            Conn.Open();
            Conn.CreateCollation("TSQLCI", CompareText);
            Conn.CreateCollation("TSQLDATE", (a, b) => Compare(a, b, v => TdsTypes.ParseDateTime(v).Ticks));
            Conn.CreateCollation("TSQLDTO", (a, b) => Compare(a, b, v => TdsTypes.ParseDto(v).UtcTicks));
            Conn.CreateCollation("TSQLTIME", (a, b) => Compare(a, b, v => TdsTypes.ParseTime(v).Ticks));
            Conn.CreateFunction("getdate", () => TdsTypes.ToSqlite(DateTime.Now));
            Conn.CreateFunction("sysdatetime", () => TdsTypes.ToSqlite(DateTime.Now));
            Conn.CreateFunction("getutcdate", () => TdsTypes.ToSqlite(DateTime.UtcNow));
            Conn.CreateFunction("sysdatetimeoffset", () => TdsTypes.ToSqlite(DateTimeOffset.Now));
            Conn.CreateFunction("newid", () => TdsTypes.ToSqlite(Guid.NewGuid()));
            Conn.CreateFunction("len", (object v) => v == null || v is DBNull ? null : (object)(long)Convert.ToString(v, CultureInfo.InvariantCulture).TrimEnd(' ').Length);
            Conn.CreateFunction("tsql_cast", (object v, string type) => TdsTypes.Cast(v, type));
            Conn.CreateFunction("db_name", () => Name);
            // Databases are numbered by their place in All(): master is 1 and the rest follow
            // alphabetically, so an id can shift when a database is created or dropped. In SQL
            // Server, a database keeps the id it got at creation, and master, tempdb, model and
            // msdb hold 1 to 4.
            Conn.CreateFunction("db_id", () => (object)(long)(All().FindIndex(n => n.Equals(Name, StringComparison.OrdinalIgnoreCase)) + 1));
            Conn.CreateFunction("db_id", (string n) => { int x = All().FindIndex(d => d.Equals(n, StringComparison.OrdinalIgnoreCase)); return x < 0 ? null : (object)(long)(x + 1); });
            Conn.CreateFunction("object_id", (string n) => ObjectId(n));
            // The type argument is ignored here, so OBJECT_ID('x', 'U') still returns an id when x
            // is a view or procedure. SQL Server returns NULL when the object is not of the given
            // type.
            Conn.CreateFunction("object_id", (string n, string type) => ObjectId(n));
            Conn.CreateFunction("col_length", (string table, string col) => ColLength(table, col));
            Exec("CREATE TABLE IF NOT EXISTS __columns (tbl TEXT COLLATE NOCASE, col TEXT COLLATE NOCASE, type TEXT, PRIMARY KEY (tbl, col))");
            Exec("CREATE TABLE IF NOT EXISTS __procedures (name TEXT COLLATE NOCASE PRIMARY KEY, params TEXT, body TEXT)");
        }

        public void Dispose() => Conn.Dispose();

        // ---- files ----

        public static string PathOf(string name) => Path.Combine(Program.DataFolder, name + ".sqlite");

        /// <summary>All databases, master first, with the spelling of their files.</summary>
        public static List<string> All()
        {
            var names = Directory.GetFiles(Program.DataFolder, "*.sqlite").Select(Path.GetFileNameWithoutExtension)
                .Where(n => !n.Equals("master", StringComparison.OrdinalIgnoreCase)).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
            names.Insert(0, "master");
            return names;
        }

        public static string Find(string name) => All().FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));

        public static Database Open(string name)
        {
            string found = Find(name);
            if (found == null)
                return null;
            return new Database(found, PathOf(found));
        }

        public static void Create(string name)
        {
            lock (FileLock)
            {
                if (Find(name) != null)
                    throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
                if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    throw new SqlError(1801, "The database name '" + name + "' is not valid here.");
                using (var db = new Database(name, PathOf(name)))
                    db.Exec("PRAGMA journal_mode=WAL");
            }
        }

        public static void Drop(string name)
        {
            string found = Find(name);
            // Dropping master gives error 3701 in this stub, while SQL Server refuses a system
            // database with error 3708.
            if (found == null || found == "master")
                throw new SqlError(3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
            SqliteConnection.ClearAllPools();
            foreach (var suffix in new[] { "", "-wal", "-shm" })
                File.Delete(PathOf(found) + suffix);
        }

        // ---- plain access ----

        public SqliteCommand Command(string sql, params object[] args)
        {
            var cmd = Conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        public int Exec(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args))
                return cmd.ExecuteNonQuery();
        }

        public object Scalar(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args))
                return cmd.ExecuteScalar();
        }

        public List<object[]> Rows(string sql, params object[] args)
        {
            var rows = new List<object[]>();
            using (var cmd = Command(sql, args))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
            return rows;
        }

        // ---- catalog ----

        public static void SchemaChanged() => System.Threading.Interlocked.Increment(ref schemaVersion);

        public List<string> Tables() => Rows("SELECT name FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!' ORDER BY name")
            .Select(r => (string)r[0]).ToList();

        public string TableName(string name) => (string)Scalar("SELECT name FROM sqlite_master WHERE type IN ('table', 'view') AND name = $0 COLLATE NOCASE", name);

        /// <summary>The T-SQL type of a column as created ("nvarchar(max)", "bigint", ...), or null.</summary>
        public string ColumnType(string table, string column)
        {
            if (typesVersion != schemaVersion)
            {
                typesVersion = schemaVersion;
                types = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var r in Rows("SELECT tbl, col, type FROM __columns"))
                {
                    if (!types.TryGetValue((string)r[0], out var cols))
                        types[(string)r[0]] = cols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    cols[(string)r[1]] = (string)r[2];
                }
            }
            return table != null && column != null && types.TryGetValue(table, out var c) && c.TryGetValue(column, out var t) ? t : null;
        }

        /// <summary>Whether some table has a character column of that name (for + between strings).</summary>
        public bool IsTextColumn(string column)
        {
            ColumnType("", "");
            return types.Values.Any(cols => cols.TryGetValue(column, out var t) && (TypeSpec.Parse(t)?.IsText ?? false));
        }

        /// <summary>Columns of a table: name, T-SQL type, nullable, default text, in their order.</summary>
        public List<(string Name, string Type, bool Nullable, string Default)> Columns(string table)
        {
            return Rows("SELECT name, type, \"notnull\", dflt_value, pk FROM pragma_table_info($0)", table)
                .Select(r => ((string)r[0], ColumnType(table, (string)r[0]) ?? (string)r[1], (long)r[2] == 0 && (long)r[4] == 0, r[3] as string)).ToList();
        }

        public void SetColumnType(string table, string column, string type)
        {
            Exec("INSERT OR REPLACE INTO __columns (tbl, col, type) VALUES ($0, $1, $2)", table, column, type);
            SchemaChanged();
        }

        public (string Params, string Body)? Procedure(string name)
        {
            var rows = Rows("SELECT params, body FROM __procedures WHERE name = $0", name);
            return rows.Count == 0 ? ((string, string)?)null : ((string)rows[0][0], (string)rows[0][1]);
        }

        private static readonly string[] SystemViews = { "databases", "sysdatabases", "tables", "columns", "objects", "procedures", "routines" };

        /// <summary>OBJECT_ID: an id for a table, view or procedure (negative for system views), else NULL.</summary>
        public object ObjectId(string name)
        {
            if (name == null)
                return null;
            var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToList();
            string obj = parts.Last();
            bool system = parts.Count > 1 && (parts[parts.Count - 2].Equals("sys", StringComparison.OrdinalIgnoreCase) || parts[parts.Count - 2].Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase));
            int sys = Array.FindIndex(SystemViews, v => v.Equals(obj, StringComparison.OrdinalIgnoreCase));
            if (sys >= 0 && (system || obj.Equals("sysdatabases", StringComparison.OrdinalIgnoreCase)))
                return (long)(-100 - sys);
            var id = Scalar("SELECT rowid FROM sqlite_master WHERE type IN ('table', 'view') AND name = $0 COLLATE NOCASE", obj);
            if (id != null)
                return 1000 + (long)id;
            id = Scalar("SELECT rowid FROM __procedures WHERE name = $0", obj);
            return id == null ? null : (object)(500000 + (long)id);
        }

        private object ColLength(string table, string column)
        {
            string t = table?.Split('.').Last().Trim('[', ']');
            if (t == null || TableName(t) == null)
                return null;
            var col = Columns(t).FirstOrDefault(c => c.Name.Equals(column, StringComparison.OrdinalIgnoreCase));
            if (col.Name == null)
                return null;
            return (long)ByteLength(col.Type);
        }

        public static int ByteLength(string type)
        {
            var t = TypeSpec.Parse(type);
            if (t == null) return 8;
            switch (t.Type)
            {
                case SqlType.Int: case SqlType.Real: return 4;
                case SqlType.SmallInt: return 2;
                case SqlType.TinyInt: case SqlType.Bit: return 1;
                // A decimal column always counts as 17 bytes here. SQL Server stores 5, 9, 13 or
                // 17 bytes depending on precision, so decimal(18,2) reports 9 there and 17 in this
                // stub.
                case SqlType.Decimal: return 17;
                case SqlType.Guid: return 16;
                case SqlType.Date: return 3;
                case SqlType.Time: return 5;
                case SqlType.DateTimeOffset: return 10;
                case SqlType.NVarChar: return t.Max ? -1 : (t.Length < 0 ? 1 : t.Length) * 2;
                case SqlType.VarChar: case SqlType.VarBinary: return t.Max ? -1 : t.Length < 0 ? 1 : t.Length;
                default: return 8;
            }
        }

        // ---- system views, as temp tables filled before a statement reads them ----

        private const string Txt = "nvarchar COLLATE TSQLCI";

        public void FillSystemViews(IEnumerable<string> views)
        {
            foreach (var v in views)
            {
                var rows = new List<object[]>();
                string cols;
                switch (v)
                {
                    case "__sys_databases":
                    case "__sysdatabases":
                        // dbid and database_id come from the same list position as db_id, with
                        // master first and the rest sorted by name, unlike SQL Server's fixed ids.
                        cols = v == "__sysdatabases" ? "name " + Txt + ", dbid smallint, crdate datetime" : "name " + Txt + ", database_id int, create_date datetime";
                        var dbs = All();
                        for (int i = 0; i < dbs.Count; i++)
                            rows.Add(new object[] { dbs[i], i + 1, TdsTypes.ToSqlite(File.Exists(PathOf(dbs[i])) ? File.GetCreationTime(PathOf(dbs[i])) : DateTime.Now) });
                        break;
                    case "__is_tables":
                        cols = "TABLE_CATALOG " + Txt + ", TABLE_SCHEMA " + Txt + ", TABLE_NAME " + Txt + ", TABLE_TYPE " + Txt;
                        foreach (var r in Rows("SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!'"))
                            rows.Add(new object[] { Name, "dbo", r[0], (string)r[1] == "table" ? "BASE TABLE" : "VIEW" });
                        break;
                    case "__sys_tables":
                    case "__sys_objects":
                    case "__sys_procedures":
                    case "__is_routines":
                        bool routines = v == "__is_routines" || v == "__sys_procedures";
                        cols = v == "__is_routines" ? "ROUTINE_CATALOG " + Txt + ", ROUTINE_SCHEMA " + Txt + ", ROUTINE_NAME " + Txt + ", ROUTINE_TYPE " + Txt
                            : "name " + Txt + ", object_id int, schema_id int, type " + Txt + ", type_desc " + Txt;
                        if (!routines)
                            foreach (var r in Rows("SELECT rowid, name, type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!'"))
                                if (v != "__sys_tables" || (string)r[2] == "table")
                                    rows.Add(new object[] { r[1], 1000 + (long)r[0], 1, (string)r[2] == "table" ? "U" : "V", (string)r[2] == "table" ? "USER_TABLE" : "VIEW" });
                        if (v != "__sys_tables")
                            foreach (var r in Rows("SELECT rowid, name FROM __procedures"))
                                rows.Add(v == "__is_routines" ? new object[] { Name, "dbo", r[1], "PROCEDURE" } : new object[] { r[1], 500000 + (long)r[0], 1, "P", "SQL_STORED_PROCEDURE" });
                        break;
                    case "__sys_columns":
                    case "__is_columns":
                        cols = v == "__sys_columns" ? "object_id int, name " + Txt + ", column_id int, is_nullable bit, max_length smallint"
                            : "TABLE_CATALOG " + Txt + ", TABLE_SCHEMA " + Txt + ", TABLE_NAME " + Txt + ", COLUMN_NAME " + Txt + ", ORDINAL_POSITION int, COLUMN_DEFAULT " + Txt
                              + ", IS_NULLABLE " + Txt + ", DATA_TYPE " + Txt + ", CHARACTER_MAXIMUM_LENGTH int, NUMERIC_PRECISION tinyint, NUMERIC_SCALE int";
                        foreach (var t in Tables())
                        {
                            long id = 1000 + (long)Scalar("SELECT rowid FROM sqlite_master WHERE name = $0", t);
                            int ord = 0;
                            foreach (var c in Columns(t))
                            {
                                ord++;
                                var spec = TypeSpec.Parse(c.Type) ?? new TypeSpec(SqlType.NVarChar);
                                if (v == "__sys_columns")
                                {
                                    rows.Add(new object[] { id, c.Name, ord, c.Nullable ? 1 : 0, ByteLength(c.Type) });
                                    continue;
                                }
                                bool chars = spec.IsText || spec.Type == SqlType.VarBinary;
                                object length = chars ? (object)(spec.Max ? -1 : spec.Length < 0 ? 1 : spec.Length) : null;
                                int prec = spec.Type switch { SqlType.Int => 10, SqlType.BigInt => 19, SqlType.SmallInt => 5, SqlType.TinyInt => 3, SqlType.Decimal => spec.Precision, SqlType.Float => 53, SqlType.Real => 24, _ => -1 };
                                object scale = spec.Type == SqlType.Decimal ? spec.Scale : prec >= 0 && prec < 24 ? (object)0 : null;
                                rows.Add(new object[] { Name, "dbo", t, c.Name, ord, c.Default, c.Nullable ? "YES" : "NO", TypeSpec.BaseName(c.Type), length, prec < 0 ? null : (object)prec, scale });
                            }
                        }
                        break;
                    default:
                        cols = "name " + Txt + ", object_id int, schema_id int, type " + Txt + ", type_desc " + Txt;
                        break;
                }
                Exec("CREATE TEMP TABLE IF NOT EXISTS " + v + " (" + cols + ")");
                Exec("DELETE FROM temp." + v);
                if (rows.Count == 0)
                    continue;
                string marks = string.Join(", ", rows[0].Select((_, i) => "$" + i));
                foreach (var r in rows)
                    Exec("INSERT INTO temp." + v + " VALUES (" + marks + ")", r);
            }
        }

        // ---- collations ----

        private static string TrimEnd(string s) => s.TrimEnd(' ');

        private static int CompareText(string a, string b) => string.Compare(TrimEnd(a), TrimEnd(b), StringComparison.OrdinalIgnoreCase);

        private static int Compare(string a, string b, Func<string, long> key)
        {
            try
            {
                return key(a).CompareTo(key(b));
            }
            catch (FormatException)
            {
                return string.CompareOrdinal(a, b);
            }
        }
    }
}
