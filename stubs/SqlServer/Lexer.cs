// Stand-in for Microsoft SQL Server: splits T-SQL text into tokens (comments dropped).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal enum TK { Word, Ident, Str, Num, Var, Op, Open, Close, Comma, Semi, Dot, Bin }

    internal sealed class Tok
    {
        public TK K;
        /// <summary>Word as written, identifier without brackets, string value, number, @variable, operator.</summary>
        public string T;
        public int Pos, End;

        public Tok(TK k, string t)
        {
            K = k;
            T = t;
        }

        public bool Is(string word) => K == TK.Word && string.Equals(T, word, StringComparison.OrdinalIgnoreCase);

        public bool IsAny(params string[] words)
        {
            foreach (var w in words)
                if (Is(w))
                    return true;
            return false;
        }

        public bool IsName => K == TK.Word || K == TK.Ident;
        public string Upper => T.ToUpperInvariant();
        public override string ToString() => K == TK.Str ? "'" + T + "'" : K == TK.Ident ? "[" + T + "]" : T;
    }

    internal static class Lexer
    {
        /// <summary>
        /// GO is a batch separator of client tools such as sqlcmd, not of the server. This pattern
        /// does not match a GO line with a repeat count such as GO 5, which those tools accept.
        /// </summary>
        private static readonly Regex GoLine = new Regex(@"^[ \t]*GO[ \t]*(?:--[^\r\n]*)?\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        /// <summary>Splits a script at its GO lines.</summary>
        public static string[] SplitGo(string text) => GoLine.Split(text);

        public static List<Tok> Lex(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && At(s, i + 1) == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    continue;
                }
                // An unclosed block comment just runs to the end of the text here, whereas SQL
                // Server reports a missing end comment mark.
                if (c == '/' && At(s, i + 1) == '*')
                {
                    int depth = 0;
                    while (i < s.Length)
                    {
                        if (s[i] == '/' && At(s, i + 1) == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && At(s, i + 1) == '/') { depth--; i += 2; if (depth == 0) break; }
                        else i++;
                    }
                    continue;
                }
                Tok t;
                // Double-quoted text always becomes an identifier below, whereas SQL Server reads
                // it as a string when QUOTED_IDENTIFIER is OFF.
                if (c == '\'' || ((c == 'N' || c == 'n') && At(s, i + 1) == '\''))
                {
                    if (c != '\'') i++;
                    t = new Tok(TK.Str, Quoted(s, ref i, '\'', '\''));
                }
                else if (c == '[')
                    t = new Tok(TK.Ident, Quoted(s, ref i, '[', ']'));
                else if (c == '"')
                    t = new Tok(TK.Ident, Quoted(s, ref i, '"', '"'));
                else if (c == '0' && (At(s, i + 1) == 'x' || At(s, i + 1) == 'X'))
                {
                    i += 2;
                    while (i < s.Length && Uri.IsHexDigit(s[i])) i++;
                    t = new Tok(TK.Bin, s.Substring(start + 2, i - start - 2));
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(s, i + 1))))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && (char.IsDigit(At(s, i + 1)) || ((At(s, i + 1) == '-' || At(s, i + 1) == '+') && char.IsDigit(At(s, i + 2)))))
                    {
                        i += 2;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                    t = new Tok(TK.Num, s.Substring(start, i - start));
                }
                else if (c == '@')
                {
                    i++;
                    if (At(s, i) == '@') i++;
                    while (i < s.Length && IsWordChar(s[i])) i++;
                    t = new Tok(TK.Var, s.Substring(start, i - start));
                }
                else if (IsWordChar(c))
                {
                    while (i < s.Length && IsWordChar(s[i])) i++;
                    t = new Tok(TK.Word, s.Substring(start, i - start));
                }
                else
                {
                    i++;
                    TK k = c == '(' ? TK.Open : c == ')' ? TK.Close : c == ',' ? TK.Comma : c == ';' ? TK.Semi : c == '.' ? TK.Dot : TK.Op;
                    string op = c.ToString();
                    if (k == TK.Op && i < s.Length && "=<>".IndexOf(s[i]) >= 0 && "<>!=+-*/%&|^".IndexOf(c) >= 0)
                        op += s[i++];
                    t = new Tok(k, op);
                }
                t.Pos = start;
                t.End = i;
                list.Add(t);
            }
            return list;
        }

        private static char At(string s, int i) => i < s.Length ? s[i] : '\0';

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';

        private static string Quoted(string s, ref int i, char open, char close)
        {
            var sb = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                if (s[i] == close)
                {
                    if (At(s, i + 1) == close) { sb.Append(close); i += 2; continue; }
                    i++;
                    return sb.ToString();
                }
                sb.Append(s[i++]);
            }
            throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.", 15);
        }
    }
}
