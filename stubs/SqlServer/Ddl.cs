// Stand-in for Microsoft SQL Server: CREATE/ALTER/DROP TABLE and INDEX as SQLite DDL, keeping the T-SQL column types beside it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    internal static class Ddl
    {
        private static readonly HashSet<string> Attributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOT", "NULL", "CONSTRAINT", "PRIMARY", "UNIQUE", "IDENTITY", "REFERENCES", "CHECK", "COLLATE", "DEFAULT", "FOREIGN", "ROWGUIDCOL", "SPARSE"
        };

        private sealed class ColDef
        {
            public string Name, Type, Default;
            public bool Identity, NotNull, Pk, Unique;
        }

        private static string Q(string name) => Translator.Quote(name, '"');

        public static int CloseOf(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].K == TK.Open) depth++;
                else if (t[i].K == TK.Close && --depth == 0) return i;
            }
            throw SqlError.Syntax("(");
        }

        /// <summary>Splits t[from..to) at its top-level commas.</summary>
        public static List<List<Tok>> Split(List<Tok> t, int from, int to)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].K == TK.Open) depth++;
                else if (t[i].K == TK.Close) depth--;
                if (depth == 0 && t[i].K == TK.Comma)
                {
                    res.Add(cur);
                    cur = new List<Tok>();
                    continue;
                }
                cur.Add(t[i]);
            }
            if (cur.Count > 0)
                res.Add(cur);
            return res;
        }

        /// <summary>The position of the first top-level word of words in t[from..), or t.Count.</summary>
        public static int FindTopLevel(List<Tok> t, int from, params string[] words)
        {
            int depth = 0;
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].K == TK.Open) depth++;
                else if (t[i].K == TK.Close) depth--;
                else if (depth == 0 && t[i].IsAny(words)) return i;
            }
            return t.Count;
        }

        /// <summary>The last part of a (dotted) object name at t[i]; i moves past it.</summary>
        public static string ObjectName(List<Tok> t, ref int i)
        {
            if (i >= t.Count || !t[i].IsName)
                throw SqlError.Syntax(i < t.Count ? t[i].T : "end of statement");
            // Only the last part of a dotted name is kept, so schema and database qualifiers are
            // dropped, unlike SQL Server, which resolves each part.
            string name = t[i++].T;
            while (i < t.Count && t[i].K == TK.Dot)
            {
                i++;
                if (i < t.Count && t[i].IsName)
                    name = t[i++].T;
            }
            return name;
        }

        private static List<string> ColumnList(List<Tok> t, int k)
        {
            while (k < t.Count && t[k].K != TK.Open) k++;
            int close = CloseOf(t, k);
            // ASC and DESC are dropped here, so every index column sorts ascending, unlike SQL
            // Server, which keeps the given order.
            return t.GetRange(k + 1, close - k - 1).Where(x => x.IsName && !x.IsAny("ASC", "DESC")).Select(x => x.T).ToList();
        }

        private static ColDef Column(List<Tok> item, Translator tr)
        {
            var c = new ColDef { Name = item[0].T };
            int k = 1, n = item.Count;
            if (k >= n || !item[k].IsName)
                throw SqlError.Syntax(c.Name);
            int start = k++;
            if (k < n && item[k].K == TK.Open)
                k = CloseOf(item, k) + 1;
            c.Type = Translator.TypeText(item.GetRange(start, k - start));
            if (TypeSpec.Parse(c.Type) == null)
                throw new SqlError(2715, "Column, parameter, or variable #1: Cannot find data type " + c.Type + ".");
            while (k < n)
            {
                var a = item[k];
                if (a.Is("IDENTITY"))
                {
                    c.Identity = true;
                    k++;
                    // The seed and increment are skipped: the column becomes an AUTOINCREMENT
                    // primary key counting up from 1, unlike SQL Server, where IDENTITY(100, 10)
                    // gives 100, 110 and makes no key.
                    if (k < n && item[k].K == TK.Open) k = CloseOf(item, k) + 1;
                }
                else if (a.Is("NOT") && k + 1 < n && item[k + 1].Is("NULL")) { c.NotNull = true; k += 2; }
                else if (a.Is("CONSTRAINT") || a.Is("COLLATE")) k += 2;
                else if (a.Is("DEFAULT"))
                {
                    int s0 = ++k, depth = 0;
                    while (k < n && !(depth == 0 && item[k].K == TK.Word && Attributes.Contains(item[k].T) && k > s0))
                    {
                        if (item[k].K == TK.Open) depth++;
                        else if (item[k].K == TK.Close) depth--;
                        k++;
                    }
                    c.Default = tr.Translate(item.GetRange(s0, k - s0));
                }
                else if (a.Is("PRIMARY")) { c.Pk = true; k += 2; }
                else if (a.Is("UNIQUE")) { c.Unique = true; k++; }
                else if (a.Is("CHECK") && k + 1 < n && item[k + 1].K == TK.Open) k = CloseOf(item, k + 1) + 1;
                else if (a.Is("REFERENCES"))
                {
                    k++;
                    while (k < n && !(item[k].K == TK.Word && Attributes.Contains(item[k].T)))
                        k = item[k].K == TK.Open ? CloseOf(item, k) + 1 : k + 1;
                }
                else k++;
            }
            return c;
        }

        private static string SqliteColumn(ColDef c, bool withKeys)
        {
            if (c.Identity)
                return Q(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT";
            var spec = TypeSpec.Parse(c.Type);
            string type, coll = "";
            switch (spec.Type)
            {
                case SqlType.NVarChar: case SqlType.VarChar: type = "nvarchar"; coll = " COLLATE TSQLCI"; break;
                case SqlType.VarBinary: type = "blob"; break;
                case SqlType.DateTime: case SqlType.DateTime2: case SqlType.Date: type = "text"; coll = " COLLATE TSQLDATE"; break;
                case SqlType.DateTimeOffset: type = "text"; coll = " COLLATE TSQLDTO"; break;
                case SqlType.Time: type = "text"; coll = " COLLATE TSQLTIME"; break;
                case SqlType.Guid: type = "text"; coll = " COLLATE NOCASE"; break;
                default: type = TypeSpec.BaseName(c.Type); break;
            }
            string sql = Q(c.Name) + " " + type + coll;
            // With withKeys false (ALTER TABLE ADD), NOT NULL is kept only beside a default, so
            // such a column added without one accepts nulls, unlike SQL Server.
            if (c.NotNull && (withKeys || c.Default != null))
                sql += " NOT NULL";
            if (c.Default != null)
                sql += " DEFAULT (" + c.Default + ")";
            if (withKeys && c.Pk)
                sql += " PRIMARY KEY";
            if (withKeys && c.Unique)
                sql += " UNIQUE";
            return sql;
        }

        public static void CreateTable(Database db, List<Tok> t, Translator tr)
        {
            int i = 2;
            string table = ObjectName(t, ref i);
            if (db.TableName(table) != null)
                throw new SqlError(2714, "There is already an object named '" + table + "' in the database.");
            if (i >= t.Count || t[i].K != TK.Open)
                throw SqlError.Syntax(table);
            var cols = new List<ColDef>();
            var constraints = new List<string>();
            List<string> pk = null;
            foreach (var item in Split(t, i + 1, CloseOf(t, i)))
            {
                int k = item[0].Is("CONSTRAINT") ? 2 : 0;
                if (k < item.Count && item[k].IsAny("PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX"))
                {
                    if (item[k].Is("PRIMARY")) pk = ColumnList(item, k);
                    else if (item[k].Is("UNIQUE")) constraints.Add("UNIQUE (" + string.Join(", ", ColumnList(item, k).Select(Q)) + ")");
                    // Table-level FOREIGN KEY, CHECK and INDEX items end here unbuilt, unlike SQL
                    // Server, which creates them.
                    continue;
                }
                cols.Add(Column(item, tr));
            }
            var ident = cols.FirstOrDefault(c => c.Identity);
            if (pk != null && !(ident != null && pk.Count == 1 && pk[0].Equals(ident.Name, StringComparison.OrdinalIgnoreCase)))
                constraints.Insert(0, (ident != null ? "UNIQUE (" : "PRIMARY KEY (") + string.Join(", ", pk.Select(Q)) + ")");
            if (ident != null)
                cols.ForEach(c => c.Pk = c.Pk && c == ident);
            var defs = cols.Select(c => SqliteColumn(c, true)).Concat(constraints);
            db.Exec("CREATE TABLE " + Q(table) + " (" + string.Join(", ", defs) + ")");
            foreach (var c in cols)
                db.SetColumnType(table, c.Name, c.Type);
        }

        public static void AlterTable(Database db, List<Tok> t, Translator tr)
        {
            int k = 2;
            string table = ObjectName(t, ref k);
            table = db.TableName(table) ?? throw new SqlError(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
            if (k < t.Count && t[k].Is("WITH")) k += 2;
            if (k >= t.Count || t[k].IsAny("CHECK", "NOCHECK"))
                return;
            if (t[k].Is("ADD"))
            {
                foreach (var item in Split(t, k + 1, t.Count))
                {
                    if (item.Count == 0 || item[0].IsAny("CONSTRAINT", "PRIMARY", "FOREIGN", "UNIQUE", "CHECK", "DEFAULT"))
                        continue;
                    var c = Column(item[0].Is("COLUMN") ? item.Skip(1).ToList() : item, tr);
                    // Defaults calling getdate, sysdatetime or newid are dropped for added
                    // columns, so later inserts store null where SQL Server fills the default.
                    if (c.Default != null && (c.Default.Contains("getdate") || c.Default.Contains("sysdatetime") || c.Default.Contains("newid")))
                        c.Default = null;
                    db.Exec("ALTER TABLE " + Q(table) + " ADD COLUMN " + SqliteColumn(c, false));
                    db.SetColumnType(table, c.Name, c.Type);
                }
            }
            else if (t[k].Is("DROP"))
            {
                if (k + 1 < t.Count && t[k + 1].Is("CONSTRAINT"))
                    return;
                int from = k + 1;
                if (from < t.Count && t[from].Is("COLUMN")) from++;
                foreach (var item in Split(t, from, t.Count))
                {
                    string col = item.Last().T;
                    db.Exec("ALTER TABLE " + Q(table) + " DROP COLUMN " + Q(col));
                    db.Exec("DELETE FROM __columns WHERE tbl = $0 AND col = $1", table, col);
                }
                Database.SchemaChanged();
            }
            else if (t[k].Is("ALTER") && k + 3 < t.Count && t[k + 1].Is("COLUMN"))
            {
                int end = k + 4;
                if (end < t.Count && t[end].K == TK.Open) end = CloseOf(t, end) + 1;
                // Only the recorded type changes; the SQLite column and its values stay as they
                // were, unlike SQL Server, which converts them.
                db.SetColumnType(table, t[k + 2].T, Translator.TypeText(t.GetRange(k + 3, end - k - 3)));
            }
            else
                throw SqlError.Syntax(t[k].T);
        }

        public static void DropTable(Database db, List<Tok> t)
        {
            int k = 2;
            bool ifExists = k + 1 < t.Count && t[k].Is("IF") && t[k + 1].Is("EXISTS");
            if (ifExists) k += 2;
            foreach (var item in Split(t, k, t.Count))
            {
                int j = 0;
                string name = db.TableName(ObjectName(item, ref j));
                if (name == null)
                {
                    if (ifExists) continue;
                    throw new SqlError(3701, "Cannot drop the table '" + item.Last().T + "', because it does not exist or you do not have permission.");
                }
                db.Exec("DROP TABLE " + Q(name));
                db.Exec("DELETE FROM __columns WHERE tbl = $0", name);
            }
            Database.SchemaChanged();
        }

        public static void CreateIndex(Database db, List<Tok> t)
        {
            int k = 1;
            bool unique = false;
            while (k < t.Count && t[k].IsAny("UNIQUE", "CLUSTERED", "NONCLUSTERED"))
                unique |= t[k++].Is("UNIQUE");
            if (k + 2 >= t.Count || !t[k].Is("INDEX") || !t[k + 2].Is("ON"))
                throw SqlError.Syntax("INDEX");
            string name = t[k + 1].T;
            k += 3;
            string table = ObjectName(t, ref k);
            var cols = ColumnList(t, k);
            db.Exec("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + Q(table + "__" + name) + " ON " + Q(table) + " (" + string.Join(", ", cols.Select(Q)) + ")");
        }

        public static void DropIndex(Database db, List<Tok> t)
        {
            var names = t.Skip(2).Where(x => x.IsName && !x.IsAny("IF", "EXISTS", "ON")).Select(x => x.T).ToList();
            if (names.Count < 2)
                throw SqlError.Syntax("INDEX");
            string index = t.Any(x => x.Is("ON")) ? names[0] : names[names.Count - 1];
            string table = t.Any(x => x.Is("ON")) ? names[names.Count - 1] : names[names.Count - 2];
            // IF EXISTS is always added, so dropping a missing index raises no error, unlike SQL
            // Server.
            db.Exec("DROP INDEX IF EXISTS " + Q(table + "__" + index));
        }
    }
}
