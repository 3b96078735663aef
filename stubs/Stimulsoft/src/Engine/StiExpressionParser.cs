// Stand-in for the Stimulsoft expression engine: splits a text into literal parts and {expressions} and resolves {Source.Column}, {PageNumber}, {TotalPageCount}, {Today}.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Stimulsoft.Report.Components;

namespace Stimulsoft.Report.Engine
{
    internal class TextSegment
    {
        public TextSegment(string text, bool isExpression)
        {
            Text = text;
            IsExpression = isExpression;
        }

        public string Text { get; }
        public bool IsExpression { get; }
    }

    internal static class StiExpressionParser
    {
        internal const string PageNumber = "{PageNumber}";
        internal const string TotalPageCount = "{TotalPageCount}";

        internal static void CompileAll(StiContainer container)
        {
            foreach (var component in container.Components)
            {
                if (component is StiText text)
                    Compile(text);
                if (component is StiContainer inner)
                    CompileAll(inner);
            }
        }

        internal static List<TextSegment> Compile(StiText text)
        {
            string value = text.Text.Value ?? "";
            if (text.Segments == null || text.SegmentsOf != value)
            {
                text.Segments = Parse(value);
                text.SegmentsOf = value;
            }
            return text.Segments;
        }

        /// <summary>"a {B.C} d" gives "a ", expression "B.C", " d". An unclosed brace stays literal.</summary>
        internal static List<TextSegment> Parse(string value)
        {
            var segments = new List<TextSegment>();
            int pos = 0;
            while (pos < value.Length)
            {
                int open = value.IndexOf('{', pos);
                int close = open < 0 ? -1 : value.IndexOf('}', open + 1);
                if (open < 0 || close < 0)
                {
                    segments.Add(new TextSegment(value.Substring(pos), false));
                    break;
                }
                if (open > pos)
                    segments.Add(new TextSegment(value.Substring(pos, open - pos), false));
                segments.Add(new TextSegment(value.Substring(open + 1, close - open - 1).Trim(), true));
                pos = close + 1;
            }
            return segments;
        }

        /// <summary>
        /// Resolves the expressions: a data column from the current row of its source (the band's
        /// row, or the first row of the source elsewhere), today's date; page numbers stay as
        /// {PageNumber}/{TotalPageCount} until the pages are counted. Anything else stays as written.
        /// </summary>
        internal static string Resolve(List<TextSegment> segments, StiRenderContext context)
        {
            var result = new StringBuilder();
            foreach (var segment in segments)
            {
                if (!segment.IsExpression)
                {
                    result.Append(segment.Text);
                    continue;
                }
                string expression = segment.Text;
                if (expression == "Today")
                {
                    result.Append(DateTime.Today.ToShortDateString());
                    continue;
                }
                // Only Source.Column and Today are resolved here; Stimulsoft evaluates any
                // expression of the report's language, such as arithmetic or function calls.
                if (TryResolveColumn(expression, context, out string value))
                    result.Append(value);
                else
                    result.Append("{" + expression + "}");
            }
            return result.ToString();
        }

        private static bool TryResolveColumn(string expression, StiRenderContext context, out string value)
        {
            value = null;
            int dot = expression.LastIndexOf('.');
            if (dot <= 0 || dot == expression.Length - 1)
                return false;
            string sourceName = expression.Substring(0, dot);
            string column = expression.Substring(dot + 1);
            DataTable table = context.Dictionary.GetSource(sourceName);
            if (table == null || !table.Columns.Contains(column))
                return false;
            DataRow row = context.CurrentRowOf(table);
            value = row == null ? "" : Format(row[column]);
            return true;
        }

        internal static string Format(object value)
        {
            if (value == null || value == DBNull.Value)
                return "";
            if (value is IFormattable formattable)
                return formattable.ToString(null, CultureInfo.CurrentCulture);
            return value.ToString();
        }
    }
}
