/*
 * Plain settable search criteria for shifts. Both date bounds start as null, the name-only flag
 * starts as false, and the employee count starts at zero.
 */
using System;

namespace Evrolor.Common.Core
{
    public class SchichtSuchkriterien
    {
        public string Text { get; set; }
        public bool NurInBezeichnung { get; set; } = false;
        public DateTime? VonGueltig { get; set; } = null;
        public DateTime? BisGueltig { get; set; } = null;
        public int AnzahlMitarbeiter { get; set; } = 0;
        public SchichtStatus Status { get; set; }
    }
}
