// Stand-in for Microsoft SQL Server: runs the statements of a batch, procedure or sp_executesql call on SQLite and writes their results.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class Variable
    {
        public TypeSpec Spec;
        public object Value = DBNull.Value;
    }

    internal sealed class CallArg
    {
        public string Name;
        /// <summary>The value as SQLite keeps it (see TdsTypes.ToSqlite).</summary>
        public object Value;
        public TypeSpec Spec;
        public bool Output;
        /// <summary>Sent without a value (status bit 0x02: the client's value was null, not DBNull).</summary>
        public bool Default;
        public Action<object> SetOutput;
    }

    internal sealed class Scope
    {
        public readonly Dictionary<string, Variable> Vars = new Dictionary<string, Variable>();
        public bool Returned;
        public int ReturnValue;
    }

    internal sealed class Executor
    {
        private readonly Session s;

        public Executor(Session session)
        {
            s = session;
        }

        private TokenWriter W => s.W;
        private Database Db => s.Db;

        public void RunBatch(string text, Scope scope)
        {
            foreach (var part in Lexer.SplitGo(text))
            {
                if (part.Trim().Length == 0)
                    continue;
                RunAll(Parser.Parse(part), scope);
                if (scope.Returned)
                    return;
            }
        }

        private void RunAll(List<Node> nodes, Scope scope)
        {
            foreach (var n in nodes)
            {
                Run(n, scope);
                if (scope.Returned)
                    return;
            }
        }

        private void Run(Node node, Scope scope)
        {
            switch (node)
            {
                case Block b:
                    RunAll(b.Body, scope);
                    break;
                case IfNode f:
                    if (Condition(f.Cond, scope))
                        Run(f.Then, scope);
                    else if (f.Else != null)
                        Run(f.Else, scope);
                    break;
                case ProcDef p:
                    if (!p.Replace && Db.Procedure(p.Name) != null)
                        throw new SqlError(2714, "There is already an object named '" + p.Name + "' in the database.");
                    Db.Exec("INSERT OR REPLACE INTO __procedures (name, params, body) VALUES ($0, $1, $2)", p.Name, p.Params, p.Body);
                    break;
                case Simple x:
                    Guard(() => Statement(x.Toks, scope));
                    break;
            }
        }

        /// <summary>Runs an action, turning SQLite's errors into SQL Server's.</summary>
        private static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (SqliteException e)
            {
                throw Map(e);
            }
        }

        public static SqlError Map(SqliteException e)
        {
            var m = System.Text.RegularExpressions.Regex.Match(e.Message, @"^SQLite Error \d+: '(.*)'\.?$", System.Text.RegularExpressions.RegexOptions.Singleline);
            string detail = m.Success ? m.Groups[1].Value : e.Message;
            string arg = detail.Contains(':') ? detail.Substring(detail.LastIndexOf(':') + 1).Trim() : "";
            if (detail.StartsWith("no such table")) return new SqlError(208, "Invalid object name '" + arg.Replace("main.", "") + "'.");
            if (detail.StartsWith("no such column")) return new SqlError(207, "Invalid column name '" + arg + "'.");
            // PRIMARY KEY and UNIQUE violations both give error 2627 with the SQLite column list
            // in the parentheses, where SQL Server names the constraint and the table and lists
            // the duplicate values.
            if (detail.StartsWith("UNIQUE constraint failed")) return new SqlError(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key (" + arg + ").", 14);
            if (detail.StartsWith("NOT NULL constraint failed")) return new SqlError(515, "Cannot insert the value NULL into column '" + arg + "'; column does not allow nulls.");
            if (detail.Contains("already exists")) return new SqlError(2714, "There is already an object named '" + detail + "' in the database.");
            if (detail.Contains("syntax error")) return new SqlError(102, "Incorrect syntax: " + detail, 15);
            // SQLite's busy and locked codes (5 and 6) become error 1222; any error not matched
            // above becomes 50000 carrying SQLite's own text.
            if (e.SqliteErrorCode == 5 || e.SqliteErrorCode == 6) return new SqlError(1222, "Lock request time out period exceeded.");
            return new SqlError(50000, detail);
        }

        // ---- statements ----

        private void Statement(List<Tok> t, Scope scope)
        {
            string w0 = t[0].Upper, w1 = t.Count > 1 ? t[1].Upper : "";
            switch (w0)
            {
                case "SELECT":
                    if (IsAssignment(t)) AssignSelect(t, scope);
                    else Query(t, scope);
                    return;
                case "INSERT":
                case "UPDATE":
                case "DELETE":
                case "WITH":
                    Query(t, scope);
                    return;
                case "SET": Set(t, scope); return;
                case "DECLARE": Declare(t, scope); return;
                case "EXEC":
                case "EXECUTE": Exec(t, scope); return;
                case "USE": Use(t.Skip(1).First(x => x.IsName).T); return;
                case "BACKUP": Backup(t, scope); return;
                case "BEGIN": if (w1 == "TRAN" || w1 == "TRANSACTION") s.BeginTran(); return;
                case "COMMIT": s.CommitTran(); return;
                case "ROLLBACK": s.RollbackTran(); return;
                // These do nothing: SAVE sets no savepoint, PRINT sends no message to the client
                // and GRANT gives no permission, unlike SQL Server.
                case "SAVE": case "PRINT": case "GRANT": return;
                case "RETURN":
                    scope.Returned = true;
                    if (t.Count > 1) scope.ReturnValue = (int)TdsTypes.ToLong(Eval(t.Skip(1).ToList(), scope));
                    return;
                case "TRUNCATE":
                    // Emptying with DELETE leaves the AUTOINCREMENT counter as it was, so new
                    // identity values continue after the old ones, unlike SQL Server's TRUNCATE,
                    // which resets the identity seed.
                    Query(new[] { Translator.Word("DELETE"), Translator.Word("FROM") }.Concat(t.Skip(2)).ToList(), scope);
                    return;
                case "RAISERROR":
                case "THROW":
                    var msg = t.FirstOrDefault(x => x.K == TK.Str);
                    // Error number, severity, state and format arguments are ignored: the text is
                    // the first string literal as written and the number is always 50000, so even
                    // a low-severity RAISERROR stops the batch, unlike SQL Server.
                    throw new SqlError(50000, msg != null ? msg.T : "User error.");
                case "CREATE":
                    if (w1 == "DATABASE") { Database.Create(t[2].T); return; }
                    if (w1 == "TABLE") { Ddl.CreateTable(Db, t, NewTranslator(scope)); return; }
                    if (w1 == "VIEW")
                    {
                        int k = 2;
                        string view = Ddl.ObjectName(t, ref k);
                        Db.Exec("CREATE VIEW " + Translator.Quote(view, '"') + " AS " + NewTranslator(scope).Translate(t.Skip(k + 1).ToList()));
                        return;
                    }
                    if (t.Any(x => x.Is("INDEX"))) { Ddl.CreateIndex(Db, t); return; }
                    break;
                case "ALTER":
                    if (w1 == "TABLE") { Ddl.AlterTable(Db, t, NewTranslator(scope)); return; }
                    // ALTER DATABASE is accepted and changes nothing.
                    if (w1 == "DATABASE") return;
                    if (w1 == "INDEX")
                    {
                        // ALTER INDEX ALL|name ON table REBUILD|REORGANIZE: SQLite rebuilds the table's indexes.
                        int k = t.FindIndex(x => x.Is("ON")) + 1;
                        if (k <= 0) break;
                        Db.Exec("REINDEX " + Translator.Quote(Ddl.ObjectName(t, ref k), '"'));
                        return;
                    }
                    break;
                case "DROP":
                    Drop(t);
                    return;
            }
            throw SqlError.Syntax(t[0].T);
        }

        private void Drop(List<Tok> t)
        {
            string w1 = t.Count > 1 ? t[1].Upper : "";
            bool ifExists = t.Count > 3 && t[2].Is("IF") && t[3].Is("EXISTS");
            // The name is the statement's last token, so a view or procedure drop handles one
            // object, where SQL Server accepts a comma-separated list.
            string last = t.Last().T;
            switch (w1)
            {
                case "TABLE": Ddl.DropTable(Db, t); return;
                case "INDEX": Ddl.DropIndex(Db, t); return;
                case "VIEW": Db.Exec("DROP VIEW " + (ifExists ? "IF EXISTS " : "") + Translator.Quote(last, '"')); return;
                case "PROC":
                case "PROCEDURE":
                    if (Db.Exec("DELETE FROM __procedures WHERE name = $0", last) == 0 && !ifExists)
                        throw new SqlError(3701, "Cannot drop the procedure '" + last + "', because it does not exist or you do not have permission.");
                    return;
                case "DATABASE":
                    if (Database.Find(last) == null && ifExists) return;
                    if (last.Equals(Db.Name, StringComparison.OrdinalIgnoreCase))
                        throw new SqlError(3702, "Cannot drop database \"" + last + "\" because it is currently in use.");
                    Database.Drop(last);
                    return;
            }
            throw SqlError.Syntax(t[0].T);
        }

        private Translator NewTranslator(Scope scope) => new Translator(n => scope.Vars.TryGetValue(n, out var v) ? v.Spec : null, Db.IsTextColumn);

        private SqliteCommand Prepare(string sql, Translator tr, Scope scope)
        {
            if (tr.SystemViews.Count > 0)
                Db.FillSystemViews(tr.SystemViews);
            var cmd = Db.Conn.CreateCommand();
            cmd.CommandText = sql;
            foreach (var v in tr.Vars)
            {
                object val;
                if (v == "@__ROWCOUNT") val = s.RowCount;
                else if (v == "@__TRANCOUNT") val = (long)s.TranCount;
                else if (scope.Vars.TryGetValue(v, out var var)) val = TdsTypes.ToSqlite(var.Value);
                else throw new SqlError(137, "Must declare the scalar variable \"" + v + "\".", 15);
                cmd.Parameters.AddWithValue(v, val);
            }
            s.Log("  sqlite: " + sql);
            return cmd;
        }

        /// <summary>SELECT or INSERT/UPDATE/DELETE: the result set (if any) and the DONE token with the row count.</summary>
        private void Query(List<Tok> t, Scope scope)
        {
            var tr = NewTranslator(scope);
            string sql = tr.Translate(t);
            ushort curCmd = t[0].Is("INSERT") ? TokenWriter.CmdInsert : t[0].Is("UPDATE") ? TokenWriter.CmdUpdate : t[0].Is("DELETE") ? TokenWriter.CmdDelete : TokenWriter.CmdSelect;
            using (var cmd = Prepare(sql, tr, scope))
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount == 0)
                {
                    s.RowCount = Math.Max(0, r.RecordsAffected);
                    Done(curCmd, s.RowCount);
                    return;
                }
                var rows = new List<object[]>();
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
                var cols = Describe(r, t, scope, rows);
                W.ColMetadata(cols);
                foreach (var row in rows)
                {
                    for (int i = 0; i < cols.Count; i++)
                        row[i] = Convert(row[i], cols[i].Spec);
                    W.Row(cols, row);
                }
                s.RowCount = rows.Count;
                Done(curCmd, rows.Count);
            }
        }

        private static object Convert(object raw, TypeSpec spec)
        {
            try
            {
                return TdsTypes.FromSqlite(raw, spec);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw new SqlError(8114, "Error converting data type of value '" + raw + "' to " + spec.Type.ToString().ToLowerInvariant() + ".");
            }
        }

        private void Done(ushort curCmd, long count)
        {
            ushort status = (ushort)(TokenWriter.DoneMore | (s.NoCount ? 0 : TokenWriter.DoneCount));
            W.DoneToken(s.Depth > 0 ? TokenWriter.DoneInProc : TokenWriter.Done, status, curCmd, count);
        }

        // ---- result types ----

        private List<Column> Describe(SqliteDataReader r, List<Tok> t, Scope scope, List<object[]> rows)
        {
            var schema = r.GetSchemaTable();
            var items = SelectItems(t);
            List<string> tables = null;
            var cols = new List<Column>();
            for (int i = 0; i < r.FieldCount; i++)
            {
                var info = schema.Rows[i];
                string bt = info["BaseTableName"] as string, bc = info["BaseColumnName"] as string, name = r.GetName(i);
                TypeSpec spec = null;
                if (!string.IsNullOrEmpty(bt) && !string.IsNullOrEmpty(bc))
                    spec = TypeSpec.Parse(Db.ColumnType(bt, bc) ?? info["DataTypeName"] as string);
                else if (items != null && items.Count == r.FieldCount)
                {
                    tables = tables ?? Db.Tables().Where(n => t.Any(k => k.IsName && k.T.Equals(n, StringComparison.OrdinalIgnoreCase))).ToList();
                    spec = Hint(items[i].Expr, scope, tables);
                    if (items[i].Alias == null)
                        name = "";
                }
                spec = spec ?? FromValues(rows, i);
                var col = new Column(name, spec);
                if (spec.IsText || spec.Type == SqlType.VarBinary)
                    col.Plp = spec.Max || rows.Any(row => row[i] is string str ? str.Length > 4000 : row[i] is byte[] b && b.Length > 8000);
                cols.Add(col);
            }
            return cols;
        }

        private static TypeSpec FromValues(List<object[]> rows, int i)
        {
            bool any = false, big = false, dbl = false, str = false, blob = false;
            foreach (var row in rows)
            {
                switch (row[i])
                {
                    case long l: any = true; big |= l < int.MinValue || l > int.MaxValue; break;
                    case double _: any = dbl = true; break;
                    case string _: any = str = true; break;
                    case byte[] _: any = blob = true; break;
                }
            }
            // A column whose values are all null and that has no other type hint is reported as
            // int, where SQL Server would send the expression's own type.
            if (!any) return new TypeSpec(SqlType.Int);
            return new TypeSpec(blob ? SqlType.VarBinary : str ? SqlType.NVarChar : dbl ? SqlType.Float : big ? SqlType.BigInt : SqlType.Int);
        }

        private sealed class Item
        {
            public List<Tok> Expr;
            public string Alias;
        }

        private static readonly string[] SelectEnd = { "FROM", "INTO", "WHERE", "GROUP", "ORDER", "UNION", "EXCEPT", "INTERSECT", "HAVING" };

        /// <summary>The items of the select list (or OUTPUT list) of a statement, with their aliases.</summary>
        private static List<Item> SelectItems(List<Tok> t)
        {
            int k;
            string[] end;
            if (t[0].Is("SELECT"))
            {
                k = 1;
                if (k < t.Count && t[k].IsAny("DISTINCT", "ALL")) k++;
                if (k < t.Count && t[k].Is("TOP")) k += t[k + 1].K == TK.Open ? Ddl.CloseOf(t, k + 1) - k + 1 : 2;
                end = SelectEnd;
            }
            else
            {
                k = t.FindIndex(x => x.Is("OUTPUT")) + 1;
                if (k == 0) return null;
                end = new[] { "VALUES", "SELECT", "DEFAULT", "WHERE", "FROM" };
            }
            int stop = Ddl.FindTopLevel(t, k, end);
            var items = new List<Item>();
            foreach (var part in Ddl.Split(t, k, stop))
            {
                var e = part.ToList();
                if (e.Count > 2 && e[0].IsAny("INSERTED", "DELETED") && e[1].K == TK.Dot)
                    e.RemoveRange(0, 2);
                int n = e.Count;
                if (n == 1 && e[0].T == "*" || n == 3 && e[1].K == TK.Dot && e[2].T == "*")
                    return null;
                var item = new Item { Expr = e };
                if (n >= 3 && e[n - 2].Is("AS"))
                {
                    item.Alias = e[n - 1].T;
                    item.Expr = e.GetRange(0, n - 2);
                }
                else if (n >= 2 && e[n - 1].IsName && !e[n - 1].IsAny("END", "NULL") && e[n - 2].K != TK.Dot && e[n - 2].K != TK.Op)
                {
                    item.Alias = e[n - 1].T;
                    item.Expr = e.GetRange(0, n - 1);
                }
                else if (n >= 3 && e[0].IsName && e[1].T == "=")
                {
                    item.Alias = e[0].T;
                    item.Expr = e.GetRange(2, n - 2);
                }
                else if (n == 1 && e[0].IsName || n == 3 && e[1].K == TK.Dot)
                    item.Alias = e[n - 1].T;
                items.Add(item);
            }
            return items;
        }

        /// <summary>The SQL type of a select-list expression that is no plain column.</summary>
        private TypeSpec Hint(List<Tok> e, Scope scope, List<string> tables)
        {
            while (e.Count > 2 && e[0].K == TK.Open && Ddl.CloseOf(e, 0) == e.Count - 1)
                e = e.GetRange(1, e.Count - 2);
            if (e.Count == 0)
                return null;
            var f = e[0];
            if (e.Count == 1)
            {
                switch (f.K)
                {
                    case TK.Var:
                        string u = f.Upper;
                        if (u == "@@IDENTITY") return new TypeSpec(SqlType.Decimal) { Precision = 38 };
                        if (u.StartsWith("@@")) return new TypeSpec(u == "@@VERSION" || u == "@@SERVERNAME" ? SqlType.NVarChar : SqlType.Int);
                        return scope.Vars.TryGetValue(Translator.VarName(f.T), out var v) ? v.Spec : null;
                    case TK.Str: return new TypeSpec(SqlType.VarChar);
                    case TK.Num:
                        if (f.T.Contains('.')) return new TypeSpec(SqlType.Decimal) { Precision = 38, Scale = (byte)(f.T.Length - f.T.IndexOf('.') - 1) };
                        return new TypeSpec(long.TryParse(f.T, out long l) && l <= int.MaxValue ? SqlType.Int : SqlType.BigInt);
                }
                return f.IsName ? ColumnSpec(null, f.T, tables) : null;
            }
            if (e.Count == 3 && f.IsName && e[1].K == TK.Dot && e[2].IsName)
                return ColumnSpec(f.T, e[2].T, tables);
            if (f.K != TK.Word || e[1].K != TK.Open || Ddl.CloseOf(e, 1) != e.Count - 1)
                return null;
            var args = Ddl.Split(e, 2, e.Count - 1);
            switch (f.Upper)
            {
                case "COUNT": case "LEN": case "DATALENGTH": case "CHARINDEX": case "OBJECT_ID": case "DB_ID": case "COL_LENGTH": return new TypeSpec(SqlType.Int);
                case "COUNT_BIG": return new TypeSpec(SqlType.BigInt);
                case "SCOPE_IDENTITY": case "IDENT_CURRENT": return new TypeSpec(SqlType.Decimal) { Precision = 38 };
                case "GETDATE": case "GETUTCDATE": return new TypeSpec(SqlType.DateTime);
                case "SYSDATETIME": return new TypeSpec(SqlType.DateTime2);
                case "SYSDATETIMEOFFSET": return new TypeSpec(SqlType.DateTimeOffset);
                case "NEWID": return new TypeSpec(SqlType.Guid);
                case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "SUBSTRING": case "REPLACE": case "DB_NAME": case "CONCAT": case "LEFT": case "RIGHT":
                    return new TypeSpec(SqlType.NVarChar);
                case "CAST":
                case "TRY_CAST":
                    int at = e.FindLastIndex(x => x.Is("AS"));
                    return at > 1 ? TypeSpec.Parse(Translator.TypeText(e.GetRange(at + 1, e.Count - at - 2))) : null;
                case "CONVERT":
                case "TRY_CONVERT":
                    return TypeSpec.Parse(Translator.TypeText(args[0]));
                case "MAX": case "MIN": case "SUM": case "AVG": case "ABS": case "ROUND": case "FLOOR": case "CEILING": case "ISNULL": case "COALESCE":
                    return args.Select(a => Hint(a, scope, tables)).FirstOrDefault(x => x != null);
            }
            return null;
        }

        private TypeSpec ColumnSpec(string qualifier, string column, List<string> tables)
        {
            if (qualifier != null && Db.TableName(qualifier) != null)
                return TypeSpec.Parse(Db.ColumnType(Db.TableName(qualifier), column));
            foreach (var table in tables)
            {
                var type = Db.ColumnType(table, column);
                if (type != null)
                    return TypeSpec.Parse(type);
            }
            return null;
        }

        // ---- variables ----

        private static bool IsAssignment(List<Tok> t)
        {
            int k = 1;
            if (k < t.Count && t[k].Is("TOP")) k += t[k + 1].K == TK.Open ? Ddl.CloseOf(t, k + 1) - k + 1 : 2;
            return k + 1 < t.Count && t[k].K == TK.Var && !t[k].T.StartsWith("@@") && t[k + 1].T == "=";
        }

        private Variable Var(Scope scope, string name)
        {
            if (!scope.Vars.TryGetValue(Translator.VarName(name), out var v))
                throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
            return v;
        }

        private static void Assign(Variable v, object raw)
        {
            if (raw == null || raw is DBNull)
                v.Value = DBNull.Value;
            else if (v.Spec != null)
                v.Value = Convert(raw, v.Spec);
            else
                v.Value = raw;
        }

        /// <summary>The value of an expression, as SQLite gives it.</summary>
        private object Eval(List<Tok> expr, Scope scope)
        {
            var tr = NewTranslator(scope);
            string sql = "SELECT " + tr.Translate(expr);
            object result = null;
            Guard(() =>
            {
                using (var cmd = Prepare(sql, tr, scope))
                    result = cmd.ExecuteScalar();
            });
            return result;
        }

        private bool Condition(List<Tok> cond, Scope scope)
        {
            var t = new List<Tok> { Translator.Word("CASE"), Translator.Word("WHEN") };
            t.AddRange(cond);
            t.AddRange(new[] { Translator.Word("THEN"), new Tok(TK.Num, "1"), Translator.Word("ELSE"), new Tok(TK.Num, "0"), Translator.Word("END") });
            return TdsTypes.ToLong(Eval(t, scope)) == 1;
        }

        private void AssignSelect(List<Tok> t, Scope scope)
        {
            int k = 1;
            if (t[k].Is("TOP")) k += t[k + 1].K == TK.Open ? Ddl.CloseOf(t, k + 1) - k + 1 : 2;
            int stop = Ddl.FindTopLevel(t, k, SelectEnd);
            var targets = new List<Variable>();
            var select = t.GetRange(0, k);
            foreach (var item in Ddl.Split(t, k, stop))
            {
                if (item.Count < 3 || item[0].K != TK.Var || item[1].T != "=")
                    throw new SqlError(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.", 15);
                targets.Add(Var(scope, item[0].T));
                if (targets.Count > 1) select.Add(new Tok(TK.Comma, ","));
                select.AddRange(item.Skip(2));
            }
            select.AddRange(t.Skip(stop));
            var tr = NewTranslator(scope);
            string sql = tr.Translate(select);
            long n = 0;
            using (var cmd = Prepare(sql, tr, scope))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    n++;
                    for (int i = 0; i < targets.Count; i++)
                        Assign(targets[i], r.GetValue(i));
                }
            s.RowCount = n;
        }

        private void Set(List<Tok> t, Scope scope)
        {
            if (t.Count > 2 && t[1].K == TK.Var)
            {
                var v = Var(scope, t[1].T);
                var expr = t.Skip(3).ToList();
                string op = t[2].T;
                if (op.Length == 2 && op[1] == '=')
                {
                    expr.Insert(0, new Tok(TK.Open, "("));
                    expr.Add(new Tok(TK.Close, ")"));
                    expr.InsertRange(0, new[] { t[1], new Tok(TK.Op, op.Substring(0, 1)) });
                }
                else if (op != "=")
                    throw SqlError.Syntax(op);
                Assign(v, Eval(expr, scope));
                return;
            }
            if (t.Count > 2 && t[1].Is("NOCOUNT"))
                s.NoCount = t[2].Is("ON");
        }

        private void Declare(List<Tok> t, Scope scope)
        {
            foreach (var item in Ddl.Split(t, 1, t.Count))
            {
                if (item.Count < 2 || item[0].K != TK.Var)
                    throw SqlError.Syntax("DECLARE");
                int k = item[1].Is("AS") ? 2 : 1;
                int eq = item.FindIndex(x => x.T == "=");
                int typeEnd = eq < 0 ? item.Count : eq;
                var spec = TypeSpec.Parse(Translator.TypeText(item.GetRange(k, typeEnd - k)))
                    ?? throw new SqlError(2715, "Cannot find data type " + Translator.TypeText(item.GetRange(k, typeEnd - k)) + ".");
                var v = new Variable { Spec = spec };
                scope.Vars[Translator.VarName(item[0].T)] = v;
                if (eq >= 0)
                    Assign(v, Eval(item.Skip(eq + 1).ToList(), scope));
            }
        }

        // ---- procedures ----

        private void Exec(List<Tok> t, Scope scope)
        {
            int k = 1;
            Variable returnTo = null;
            if (k + 1 < t.Count && t[k].K == TK.Var && t[k + 1].T == "=")
            {
                returnTo = Var(scope, t[k].T);
                k += 2;
            }
            if (k < t.Count && t[k].K == TK.Open)
            {
                var text = Eval(t.GetRange(k + 1, Ddl.CloseOf(t, k) - k - 1), scope) as string;
                RunBatch(text ?? "", new Scope());
                return;
            }
            string name = Ddl.ObjectName(t, ref k);
            var args = new List<CallArg>();
            foreach (var part in Ddl.Split(t, k, t.Count))
            {
                var a = new CallArg();
                var value = part;
                if (part.Count > 2 && part[0].K == TK.Var && part[1].T == "=")
                {
                    a.Name = Translator.VarName(part[0].T);
                    value = part.Skip(2).ToList();
                }
                if (value.Count > 1 && value.Last().IsAny("OUTPUT", "OUT"))
                {
                    value = value.Take(value.Count - 1).ToList();
                    var target = Var(scope, value[0].T);
                    a.Output = true;
                    a.SetOutput = v => target.Value = v;
                }
                a.Value = value.Count == 1 && value[0].Is("DEFAULT") ? null : Eval(value, scope);
                args.Add(a);
            }
            s.Depth++;
            bool noCount = s.NoCount;
            int rc;
            try
            {
                rc = Call(name, args);
            }
            finally
            {
                s.Depth--;
                s.NoCount = noCount;
            }
            if (returnTo != null)
                returnTo.Value = rc;
            W.ReturnStatus(rc);
            W.DoneToken(s.Depth > 0 ? TokenWriter.DoneInProc : TokenWriter.DoneProc, TokenWriter.DoneMore, 0, 0);
        }

        /// <summary>Runs a procedure (sp_executesql, a few system procedures, or one stored by CREATE PROCEDURE); returns its return status.</summary>
        public int Call(string name, List<CallArg> args)
        {
            switch (name.ToLowerInvariant())
            {
                case "sp_executesql":
                    {
                        string stmt = args.Count > 0 ? args[0].Value as string ?? "" : "";
                        int first = 1;
                        var inner = new Scope();
                        if (args.Count > 1 && (args[1].Name == null || args[1].Name == "@PARAMS"))
                        {
                            Declare(inner, args[1].Value as string);
                            first = 2;
                        }
                        foreach (var a in args.Skip(first))
                        {
                            if (a.Name == null)
                                throw new SqlError(8178, "The parameterized query expects a parameter which was not supplied.");
                            if (a.Default)
                                throw new SqlError(8178, "The parameterized query expects the parameter '" + a.Name + "', which was not supplied.");
                            if (!inner.Vars.TryGetValue(a.Name, out var v))
                                inner.Vars[a.Name] = v = new Variable { Spec = a.Spec };
                            Assign(v, a.Value);
                        }
                        RunBatch(stmt, inner);
                        foreach (var a in args.Skip(first).Where(x => x.Output))
                            a.SetOutput(inner.Vars[a.Name].Value);
                        return 0;
                    }
                case "sp_changedbowner":
                    // sp_changedbowner changes nothing and returns 0.
                    return 0;
                case "xp_instance_regread":
                case "xp_regread":
                    {
                        // Only the third argument, the value name, is read; the root key and key
                        // path are ignored, and only BackupDirectory and names starting with
                        // Default give a value, taken from the program's folders rather than the
                        // registry.
                        string valueName = args.Count > 2 ? args[2].Value as string : null;
                        string data = "BackupDirectory".Equals(valueName, StringComparison.OrdinalIgnoreCase) ? Program.BackupFolder
                            : valueName != null && valueName.StartsWith("Default", StringComparison.OrdinalIgnoreCase) ? Program.DataFolder : null;
                        if (args.Count > 3 && args[3].Output)
                        {
                            args[3].SetOutput((object)data ?? DBNull.Value);
                            return 0;
                        }
                        var cols = new List<Column> { new Column("Value", new TypeSpec(SqlType.NVarChar)), new Column("Data", new TypeSpec(SqlType.NVarChar)) };
                        W.ColMetadata(cols);
                        if (data != null)
                            W.Row(cols, new object[] { valueName, data });
                        Done(TokenWriter.CmdSelect, data != null ? 1 : 0);
                        return 0;
                    }
            }
            var proc = Db.Procedure(name) ?? throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            var local = new Scope();
            var pars = Declare(local, proc.Params);
            var open = pars.ToList();
            for (int i = 0; i < args.Count; i++)
            {
                var a = args[i];
                string pname = a.Name ?? (i < pars.Count ? pars[i].Name : throw new SqlError(8144, "Procedure or function " + name + " has too many arguments specified."));
                if (!local.Vars.TryGetValue(pname, out var v))
                    throw new SqlError(8145, pname + " is not a parameter for procedure " + name + ".");
                Assign(v, a.Value);
                open.RemoveAll(p => p.Name == pname);
            }
            var missing = open.FirstOrDefault(p => !p.HasDefault);
            if (missing.Name != null)
                throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '" + missing.Name + "', which was not supplied.");
            RunBatch(proc.Body, local);
            foreach (var a in args.Where(x => x.Output))
                a.SetOutput(local.Vars[a.Name ?? pars[args.IndexOf(a)].Name].Value);
            return local.ReturnValue;
        }

        /// <summary>Declares the parameters of a list such as "@a int, @b nvarchar(50) = N'x' OUTPUT" in a scope.</summary>
        public List<(string Name, bool HasDefault)> Declare(Scope scope, string list)
        {
            var res = new List<(string, bool)>();
            if (string.IsNullOrWhiteSpace(list))
                return res;
            var t = Lexer.Lex(list);
            if (t.Count > 0 && t[0].K == TK.Open && Ddl.CloseOf(t, 0) == t.Count - 1)
                t = t.GetRange(1, t.Count - 2);
            foreach (var item in Ddl.Split(t, 0, t.Count))
            {
                var p = item.Where(x => !x.IsAny("OUTPUT", "OUT", "READONLY")).ToList();
                int k = p.Count > 1 && p[1].Is("AS") ? 2 : 1;
                int eq = p.FindIndex(x => x.T == "=");
                var spec = TypeSpec.Parse(Translator.TypeText(p.GetRange(k, (eq < 0 ? p.Count : eq) - k)));
                var v = new Variable { Spec = spec };
                string name = Translator.VarName(p[0].T);
                scope.Vars[name] = v;
                if (eq >= 0)
                    Assign(v, Eval(p.Skip(eq + 1).ToList(), new Scope()));
                res.Add((name, eq >= 0));
            }
            return res;
        }

        // ---- database statements ----

        public void Use(string name)
        {
            // SQL Server allows USE inside a transaction; this stub refuses a change of database
            // there.
            if (s.TranCount > 0 && !name.Equals(Db.Name, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3902, "USE is not allowed inside a transaction in this stand-in.");
            var db = Database.Open(name) ?? throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            string old = Db.Name;
            Db.Dispose();
            s.Db = db;
            W.EnvChange(1, db.Name, old);
            W.Message(false, 5701, 0, "Changed database context to '" + db.Name + "'.");
        }

        private void Backup(List<Tok> t, Scope scope)
        {
            int to = t.FindIndex(x => x.Is("TO"));
            int eq = t.FindIndex(x => x.T == "=");
            if (t.Count < 3 || !t[1].Is("DATABASE") || to < 0 || eq < 0)
                throw SqlError.Syntax("BACKUP");
            string name = t[2].K == TK.Var ? (string)Var(scope, t[2].T).Value : t[2].T;
            var db = Database.Find(name) ?? throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            int withAt = t.FindIndex(x => x.Is("WITH"));
            string file = System.Convert.ToString(Eval(t.GetRange(eq + 1, (withAt < 0 ? t.Count : withAt) - eq - 1), scope), CultureInfo.InvariantCulture).Replace('\\', '/');
            if (!Path.IsPathRooted(file))
                file = Path.Combine(Program.BackupFolder, file);
            if (!Directory.Exists(Path.GetDirectoryName(file)))
                throw new SqlError(3201, "Cannot open backup device '" + file + "'. Operating system error 3(The system cannot find the path specified.).");
            if (s.TranCount > 0)
                throw new SqlError(3021, "Cannot perform a backup or restore operation within a transaction.");
            // The target is deleted and replaced by a SQLite copy made with VACUUM INTO, and WITH
            // options are ignored, unlike SQL Server, which appends a backup set to an existing
            // file unless INIT or FORMAT is given.
            File.Delete(file);
            if (db.Equals(Db.Name, StringComparison.OrdinalIgnoreCase))
                Db.Exec("VACUUM INTO $0", file);
            else
                using (var other = Database.Open(db))
                    other.Exec("VACUUM INTO $0", file);
            W.Message(false, 3014, 0, "BACKUP DATABASE successfully processed (stand-in: copy of the SQLite file).");
        }
    }
}
