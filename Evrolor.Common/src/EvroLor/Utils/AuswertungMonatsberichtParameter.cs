using System;
using Evrolor.Zeiterfassung.Data;

namespace EvroLor.Utils
{
    /// <summary>
    /// Whose monthly report is made, and for which month.
    /// </summary>
    public class AuswertungMonatsberichtParameter
    {
        public Mitarbeiter mitarbeiter { get; set; }

        public DateTime Monat { get; set; }

        public ulong mitarbeiterId
        {
            get { return mitarbeiter.ID; }
        }
    }
}
