// Stand-in for Microsoft SQL Server: turns the T-SQL of one statement or expression into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class Translator
    {
        private static readonly Dictionary<string, string> SysViews = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["sys.databases"] = "__sys_databases", ["sys.sysdatabases"] = "__sysdatabases", ["dbo.sysdatabases"] = "__sysdatabases",
            ["sys.tables"] = "__sys_tables", ["sys.columns"] = "__sys_columns", ["sys.objects"] = "__sys_objects",
            ["sys.procedures"] = "__sys_procedures", ["information_schema.tables"] = "__is_tables",
            ["information_schema.columns"] = "__is_columns", ["information_schema.routines"] = "__is_routines",
        };

        private static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "XLOCK", "PAGLOCK", "TABLOCK", "TABLOCKX",
            "READCOMMITTED", "READUNCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "NOWAIT"
        };

        private readonly Func<string, TypeSpec> varType;
        private readonly Func<string, bool> isTextColumn;

        /// <summary>Variables the SQL refers to, as @NAME (upper case); @__ROWCOUNT and @__TRANCOUNT stand for @@ROWCOUNT and @@TRANCOUNT.</summary>
        public readonly HashSet<string> Vars = new HashSet<string>();
        /// <summary>System views the SQL reads (names of the temp tables that stand for them).</summary>
        public readonly HashSet<string> SystemViews = new HashSet<string>();

        public Translator(Func<string, TypeSpec> varType, Func<string, bool> isTextColumn)
        {
            this.varType = varType;
            this.isTextColumn = isTextColumn;
        }

        public static string VarName(string v) => "@" + v.TrimStart('@').ToUpperInvariant();

        public static Tok Word(string w) => new Tok(TK.Word, w);

        public string Translate(List<Tok> source)
        {
            var t = new List<Tok>(source);
            DropHints(t);
            Casts(t);
            MoveTop(t);
            MoveOutput(t);
            return Emit(t);
        }

        public static string TypeText(IEnumerable<Tok> toks) => string.Concat(toks.Select(k => k.T)).ToLowerInvariant();

        /// <summary>
        /// Table hints such as NOLOCK or ROWLOCK are removed along with their parentheses and any
        /// WITH before them, so they have no effect here, while SQL Server applies the locking or
        /// isolation they ask for.
        /// </summary>
        private static void DropHints(List<Tok> t)
        {
            for (int i = 0; i + 2 < t.Count; i++)
            {
                if (t[i].K != TK.Open || !(t[i + 1].K == TK.Word && Hints.Contains(t[i + 1].T)))
                    continue;
                int c = Ddl.CloseOf(t, i);
                int from = i > 0 && t[i - 1].Is("WITH") ? i - 1 : i;
                t.RemoveRange(from, c - from + 1);
                i = from - 1;
            }
        }

        /// <summary>CAST(x AS type) and CONVERT(type, x[, style]) become tsql_cast(x, 'type').</summary>
        private static void Casts(List<Tok> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                // TRY_CAST and TRY_CONVERT get the same tsql_cast call as CAST and CONVERT,
                // whereas SQL Server gives NULL from the TRY forms when a conversion fails.
                bool cast = t[i].IsAny("CAST", "TRY_CAST"), convert = t[i].IsAny("CONVERT", "TRY_CONVERT");
                if (!(cast || convert) || t[i + 1].K != TK.Open)
                    continue;
                int c = Ddl.CloseOf(t, i + 1);
                List<Tok> expr, type;
                if (cast)
                {
                    int depth = 0, at = -1;
                    for (int k = i + 2; k < c; k++)
                    {
                        if (t[k].K == TK.Open) depth++;
                        else if (t[k].K == TK.Close) depth--;
                        else if (depth == 0 && t[k].Is("AS")) at = k;
                    }
                    if (at < 0) throw SqlError.Syntax("CAST");
                    expr = t.GetRange(i + 2, at - i - 2);
                    type = t.GetRange(at + 1, c - at - 1);
                }
                else
                {
                    // Only the first two arguments are used, so a CONVERT style argument is
                    // ignored; SQL Server uses the style to choose date, number and binary
                    // formats.
                    var parts = Ddl.Split(t, i + 2, c);
                    if (parts.Count < 2) throw SqlError.Syntax("CONVERT");
                    type = parts[0];
                    expr = parts[1];
                }
                var repl = new List<Tok> { Word("tsql_cast"), new Tok(TK.Open, "(") };
                repl.AddRange(expr);
                repl.Add(new Tok(TK.Comma, ","));
                repl.Add(new Tok(TK.Str, TypeText(type)));
                repl.Add(new Tok(TK.Close, ")"));
                t.RemoveRange(i, c - i + 1);
                t.InsertRange(i, repl);
            }
        }

        /// <summary>SELECT [DISTINCT] TOP n ... becomes SELECT ... LIMIT n at the end of that SELECT.</summary>
        private static void MoveTop(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT"))
                    continue;
                int j = i + 1;
                if (j < t.Count && t[j].IsAny("DISTINCT", "ALL")) j++;
                if (j + 1 >= t.Count || !t[j].Is("TOP"))
                    continue;
                List<Tok> count;
                int end;
                if (t[j + 1].K == TK.Open)
                {
                    end = Ddl.CloseOf(t, j + 1);
                    count = t.GetRange(j + 2, end - j - 2);
                }
                else
                {
                    end = j + 1;
                    count = new List<Tok> { t[j + 1] };
                }
                t.RemoveRange(j, end - j + 1);
                int depth = 0, k = i;
                for (; k < t.Count; k++)
                {
                    if (t[k].K == TK.Open) depth++;
                    else if (t[k].K == TK.Close && --depth < 0) break;
                }
                t.Insert(k, Word("LIMIT"));
                t.InsertRange(k + 1, count);
            }
        }

        /// <summary>OUTPUT INSERTED.x, ... of INSERT/UPDATE/DELETE becomes RETURNING x, ... at the end.</summary>
        private static void MoveOutput(List<Tok> t)
        {
            if (t.Count == 0 || !t[0].IsAny("INSERT", "UPDATE", "DELETE"))
                return;
            int start = Ddl.FindTopLevel(t, 0, "OUTPUT");
            if (start == t.Count)
                return;
            int end = Ddl.FindTopLevel(t, start + 1, "VALUES", "SELECT", "DEFAULT", "WHERE", "FROM", "INTO");
            if (end < t.Count && t[end].Is("INTO"))
                throw new SqlError(50000, "OUTPUT ... INTO is not supported by the stand-in.");
            var items = t.GetRange(start + 1, end - start - 1);
            t.RemoveRange(start, end - start);
            var ret = new List<Tok> { Word("RETURNING") };
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].IsAny("INSERTED", "DELETED") && i + 1 < items.Count && items[i + 1].K == TK.Dot)
                {
                    i++;
                    continue;
                }
                ret.Add(items[i]);
            }
            t.AddRange(ret);
        }

        private string Emit(List<Tok> t)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                Tok k = t[i];
                string s;
                if (k.IsName)
                    s = Name(t, ref i);
                else switch (k.K)
                {
                    case TK.Str: s = Quote(k.T, '\''); break;
                    case TK.Bin: s = "X'" + (k.T.Length % 2 == 1 ? "0" : "") + k.T + "'"; break;
                    case TK.Var: s = Variable(k.T); break;
                    case TK.Op:
                        // Plus becomes concatenation only when a token right beside it is a
                        // string, a text column or a text variable, so when both operands are
                        // parenthesized or function calls it stays addition; SQL Server picks
                        // concatenation from the types of the whole operands.
                        s = k.T == "+" && (IsText(t, i - 1) || IsText(t, i + 1)) ? "||" : k.T == "!<" ? ">=" : k.T == "!>" ? "<=" : k.T;
                        break;
                    default: s = k.T; break;
                }
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(s);
            }
            return sb.ToString();
        }

        private bool IsText(List<Tok> t, int i)
        {
            if (i < 0 || i >= t.Count) return false;
            if (t[i].K == TK.Str) return true;
            if (t[i].IsName) return isTextColumn(t[i].T);
            return t[i].K == TK.Var && !t[i].T.StartsWith("@@") && (varType(VarName(t[i].T))?.IsText ?? false);
        }

        public static string Quote(string s, char q) => q + s.Replace(q.ToString(), new string(q, 2)) + q;

        private string Variable(string v)
        {
            switch (v.ToUpperInvariant())
            {
                case "@@IDENTITY": return "last_insert_rowid()";
                case "@@ROWCOUNT": Vars.Add("@__ROWCOUNT"); return "@__ROWCOUNT";
                case "@@TRANCOUNT": Vars.Add("@__TRANCOUNT"); return "@__TRANCOUNT";
                // These give fixed values: @@ERROR is always 0, and @@SPID, @@SERVERNAME and
                // @@VERSION never change, while in SQL Server @@ERROR holds the last statement's
                // error number and the others describe the actual session and server.
                case "@@ERROR": return "0";
                case "@@SPID": return "51";
                case "@@SERVERNAME": return "'localhost'";
                case "@@VERSION": return "'Microsoft SQL Server 2022 (stand-in on SQLite)'";
            }
            string name = VarName(v);
            Vars.Add(name);
            return name;
        }

        /// <summary>A word or (dotted) name: keywords and function names as they are, names of objects quoted, dbo/database prefixes dropped.</summary>
        private string Name(List<Tok> t, ref int i)
        {
            var parts = new List<Tok> { t[i] };
            int j = i;
            while (j + 1 < t.Count && t[j + 1].K == TK.Dot)
            {
                if (j + 2 < t.Count && t[j + 2].IsName) { parts.Add(t[j + 2]); j += 2; }
                else if (j + 2 < t.Count && t[j + 2].K == TK.Dot) { parts.Add(new Tok(TK.Ident, "")); j += 1; }
                else break;
            }
            i = j;
            if (parts.Count == 1)
                return Single(t, ref i);
            var names = parts.Select(p => p.T).ToList();
            if (names.Count >= 3)
            {
                string schema = names[names.Count - 2].Length == 0 ? "dbo" : names[names.Count - 2];
                string key = schema + "." + names[names.Count - 1];
                if (SysViews.TryGetValue(key, out var sys)) { SystemViews.Add(sys); return sys; }
                if (names.Count == 4) return Quote(names[2], '"') + "." + Quote(names[3], '"');
                if (schema.Equals("sys", StringComparison.OrdinalIgnoreCase)) throw new SqlError(208, "Invalid object name '" + key + "'.");
                return Quote(names[2], '"');
            }
            if (SysViews.TryGetValue(names[0] + "." + names[1], out var view)) { SystemViews.Add(view); return view; }
            if (names[0].Equals("dbo", StringComparison.OrdinalIgnoreCase)) return Quote(names[1], '"');
            return Quote(names[0], '"') + "." + Quote(names[1], '"');
        }

        private string Single(List<Tok> t, ref int i)
        {
            Tok k = t[i];
            if (k.K == TK.Ident)
                return Quote(k.T, '"');
            if (k.Is("USER") && (i + 1 < t.Count && t[i + 1].K == TK.Dot || i > 0 && t[i - 1].IsAny("FROM", "JOIN", "INTO", "UPDATE")))
                throw new SqlError(156, "Incorrect syntax near the keyword 'User'.", 15);
            bool call = i + 1 < t.Count && t[i + 1].K == TK.Open;
            switch (k.Upper)
            {
                case "ISNULL": return call ? "IFNULL" : k.T;
                case "SUBSTRING": return call ? "substr" : k.T;
                case "CURRENT_TIMESTAMP": return "getdate()";
                case "SCOPE_IDENTITY":
                    if (call && i + 2 < t.Count && t[i + 2].K == TK.Close) { i += 2; return "last_insert_rowid()"; }
                    return k.T;
                case "SYSDATABASES":
                    SystemViews.Add("__sysdatabases");
                    return "__sysdatabases";
            }
            return k.T;
        }
    }
}
