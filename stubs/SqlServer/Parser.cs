// Stand-in for Microsoft SQL Server: cuts a batch into statements and IF/ELSE/BEGIN...END blocks.
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    internal abstract class Node { }

    internal sealed class Simple : Node
    {
        public List<Tok> Toks;
    }

    internal sealed class IfNode : Node
    {
        public List<Tok> Cond;
        public Node Then, Else;
    }

    internal sealed class Block : Node
    {
        public readonly List<Node> Body = new List<Node>();
    }

    internal sealed class ProcDef : Node
    {
        public string Name;
        public bool Replace;
        public string Params;
        public string Body;
    }

    internal sealed class Parser
    {
        /// <summary>
        /// A statement not ended by ';' stops only where one of these words starts the next, as
        /// judged by StartsStatement. SQL Server finds statement ends from its full grammar, so in
        /// this stub two statements run together when the second begins with any other word.
        /// </summary>
        private static readonly HashSet<string> StartWords = new HashSet<string>
        {
            "IF", "ELSE", "BEGIN", "END", "DECLARE", "EXEC", "EXECUTE", "RETURN", "USE", "BACKUP", "PRINT",
            "TRUNCATE", "COMMIT", "ROLLBACK", "WHILE", "RAISERROR", "THROW", "GRANT", "SELECT", "INSERT",
            "UPDATE", "DELETE", "SET", "CREATE", "DROP", "ALTER", "SAVE"
        };

        private readonly List<Tok> t;
        private readonly string src;
        private int i;

        private Parser(string source)
        {
            src = source;
            t = Lexer.Lex(source);
        }

        public static List<Node> Parse(string source)
        {
            var p = new Parser(source);
            var list = new List<Node>();
            while (p.SkipSemis())
                list.Add(p.Statement());
            return list;
        }

        private bool SkipSemis()
        {
            while (i < t.Count && t[i].K == TK.Semi)
                i++;
            return i < t.Count;
        }

        private Node Statement()
        {
            if (!SkipSemis())
                throw SqlError.Syntax("end of batch");
            Tok first = t[i];
            Tok next = i + 1 < t.Count ? t[i + 1] : null;
            if (first.Is("IF"))
            {
                i++;
                var node = new IfNode { Cond = Collect(true) };
                node.Then = Statement();
                int save = i;
                SkipSemis();
                if (i < t.Count && t[i].Is("ELSE"))
                {
                    i++;
                    node.Else = Statement();
                }
                else
                    i = save;
                return node;
            }
            if (first.Is("BEGIN") && !(next != null && next.IsAny("TRAN", "TRANSACTION", "DISTRIBUTED")))
            {
                i++;
                var block = new Block();
                while (true)
                {
                    if (!SkipSemis())
                        throw SqlError.Syntax("end of batch");
                    if (t[i].Is("END"))
                    {
                        i++;
                        return block;
                    }
                    block.Body.Add(Statement());
                }
            }
            // Only CREATE/ALTER PROCEDURE gets its own node here. CREATE VIEW, FUNCTION or TRIGGER
            // goes through Collect like any statement and may share a batch with others, while SQL
            // Server requires each of those to be alone in its batch.
            if ((first.Is("CREATE") || first.Is("ALTER")) && next != null)
            {
                int k = i + 1;
                if (t[k].Is("OR") && k + 1 < t.Count && t[k + 1].Is("ALTER"))
                    k += 2;
                if (k < t.Count && t[k].IsAny("PROC", "PROCEDURE"))
                {
                    var def = Procedure(k + 1);
                    def.Replace = first.Is("ALTER") || k > i + 1;
                    return def;
                }
            }
            return new Simple { Toks = Collect(false) };
        }

        private ProcDef Procedure(int k)
        {
            string name = Ddl.ObjectName(t, ref k);
            int paramStart = k;
            k = Ddl.FindTopLevel(t, k, "AS");
            if (k >= t.Count)
                throw SqlError.Syntax("PROCEDURE");
            string pars = paramStart < k ? src.Substring(t[paramStart].Pos, t[k].Pos - t[paramStart].Pos) : "";
            var def = new ProcDef { Name = name, Params = pars, Body = src.Substring(t[k].End) };
            i = t.Count;
            return def;
        }

        /// <summary>Tokens of one statement (or of an IF condition): up to a ';', the end, or the start of the next statement.</summary>
        private List<Tok> Collect(bool condition)
        {
            var res = new List<Tok>();
            int depth = 0, caseDepth = 0;
            string first = null;
            bool sawSet = false, sawSelect = false, sawValues = false;
            while (i < t.Count)
            {
                var k = t[i];
                if (depth == 0 && res.Count > 0)
                {
                    if (k.K == TK.Semi)
                        break;
                    if (k.K == TK.Word && StartsStatement(k, res[res.Count - 1], condition ? null : first, caseDepth, sawSet, sawSelect, sawValues))
                        break;
                }
                if (k.K == TK.Open) depth++;
                else if (k.K == TK.Close) depth--;
                else if (k.Is("CASE")) caseDepth++;
                else if (k.Is("END") && caseDepth > 0) caseDepth--;
                if (depth == 0 && res.Count > 0)
                {
                    if (k.Is("SET")) sawSet = true;
                    if (k.Is("SELECT")) sawSelect = true;
                    if (k.Is("VALUES")) sawValues = true;
                }
                res.Add(k);
                if (first == null)
                    first = k.Upper;
                i++;
            }
            return res;
        }

        private static bool StartsStatement(Tok k, Tok prev, string first, int caseDepth, bool sawSet, bool sawSelect, bool sawValues)
        {
            string w = k.Upper, p = prev.K == TK.Word ? prev.Upper : null;
            if (!StartWords.Contains(w))
                return false;
            if (first == null)
                return w != "ELSE" && w != "END" || caseDepth == 0;
            switch (w)
            {
                case "ELSE":
                case "END":
                    return caseDepth == 0;
                case "SELECT":
                    if (p == "UNION" || p == "ALL" || p == "EXCEPT" || p == "INTERSECT")
                        return false;
                    if (first == "INSERT" && !sawSelect && !sawValues)
                        return false;
                    return first != "CREATE" && first != "ALTER" && first != "WITH";
                case "INSERT":
                case "UPDATE":
                case "DELETE":
                    return first != "CREATE" && first != "ALTER";
                case "SET":
                    return !(first == "ALTER" || first == "CREATE" || (first == "UPDATE" && !sawSet));
                case "CREATE":
                case "DROP":
                case "ALTER":
                    return first != "ALTER";
                default:
                    return true;
            }
        }
    }
}
