/*
 * Holds one labelled, coloured time span with its Excel row and weekday, filled by the constructor
 * and exposed through settable properties.
 */
using System;

namespace QuavaTor.Schichten
{
    public class SchichtenBorder
    {
        public DateTime Von { get; set; }

        public DateTime Bis { get; set; }

        public string SchortLabel { get; set; }

        public string LongLabel { get; set; }

        public System.Windows.Media.Color Background { get; set; }

        public int ExcelRow { get; set; }
        public int WeekDay { get; set; }

        /// <summary>
        /// Both von and bis must have values, because .Value throws InvalidOperationException on
        /// null; col is stored as ExcelRow and weekDay defaults to 0.
        /// </summary>
        public SchichtenBorder(System.Windows.Media.Color color, string shortName, string longName, DateTime? von, DateTime? bis, int col, int weekDay = 0) 
        {
            Von = von.Value;
            Bis = bis.Value;
            SchortLabel = shortName;
            LongLabel = longName;
            Background = color;
            ExcelRow = col;
            WeekDay = weekDay;
        }
    }
}
