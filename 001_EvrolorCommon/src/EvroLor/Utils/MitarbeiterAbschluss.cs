using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// An employee in the month closing: who, in which unit, the month's values, and whether
    /// the month can be closed.
    /// </summary>
    public class MitarbeiterAbschluss
    {
        /// <summary>
        /// Whether the closing list shows only employees whose month is not closed.
        /// </summary>
        public static bool NichtAbgeschlossenAnzeigen { get; set; }

        public ulong ID { get; set; }

        public string FirstName { get; set; }

        public string SurName { get; set; }

        public string PersonalNumber { get; set; }

        public string Position { get; set; }

        public int UnitId { get; set; }

        public string UnitName { get; set; }

        public DateTime month { get; set; }

        public DateTime? AbgeschlossAm { get; set; }

        public DateTime? LetzterAbgeschMonat { get; set; }

        public bool IstVormonatMonastGeschlossen { get; set; }

        public bool IsMonatFreigebbar { get; set; }

        public int ErrorCount { get; set; }

        public int PendingCount { get; set; }

        public MonatsAllWerte UeWerte { get; set; }

        /// <summary>
        /// The standard account to close the month with, when it is set by hand.
        /// </summary>
        public TimeSpan? StandardkontoAktuellNew { get; set; }

        public string Kommentar
        {
            get { return UeWerte != null ? UeWerte.Kommentar : null; }
        }

        public ZuschlagWerte zuschlagWerte
        {
            get { return UeWerte != null ? UeWerte.ZuschlagWerte : null; }
        }

        public MitarbeiterAbschluss(DateTime month)
        {
            this.month = month;
        }
    }
}
