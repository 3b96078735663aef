using System;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// One row of the monthly attendance/absence report: a month heading, an employee's row or a
    /// month total (told apart by the three flags), with one name, type and value per column.
    /// </summary>
    public class BerichtAnwesenheitAbwesenheitData
    {
        public bool IsMonat { get; set; }

        public bool IsMitarbeiter { get; set; }

        public bool IsMonatSumme { get; set; }

        public DateTime Monat { get; set; }

        public string Mitarbeiter { get; set; }

        public string[] Names { get; set; }

        public string[] Types { get; set; }

        public object[] Values { get; set; }
    }
}
