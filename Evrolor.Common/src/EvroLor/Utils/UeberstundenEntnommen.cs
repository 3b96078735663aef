using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// Overtime taken off (genommen) and paid out (ausgezahlt) in a month, from the month's
    /// working time, from the standard account and from the special account.
    /// </summary>
    public class UeberstundenEntnommen
    {
        public TimeSpan GenommenArbeitszeit { get; set; }

        public TimeSpan AusbezahltArbeitszeit { get; set; }

        public TimeSpan GenommenStandardkonto { get; set; }

        public TimeSpan AusgezahltStandardkonto { get; set; }

        public TimeSpan GenommenSonderkonto { get; set; }

        public TimeSpan AusgezahltSonderkonto { get; set; }
    }
}
