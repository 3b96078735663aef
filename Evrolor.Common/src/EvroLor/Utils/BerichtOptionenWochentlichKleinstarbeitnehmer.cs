using System;
using Evrolor.Common.Core.Zeiterfassung.Berichte;
using Evrolor.Zeiterfassung.Data;

namespace EvroLor.Utils
{
    /// <summary>
    /// Options of the weekly report for marginal employees: the employee and a day of the week.
    /// </summary>
    public class BerichtOptionenWochentlichKleinstarbeitnehmer : BasisBerichtOptionen
    {
        public Mitarbeiter MaAusgewaehlt { get; set; }

        public DateTime TagInDerWoche { get; set; }
    }
}
