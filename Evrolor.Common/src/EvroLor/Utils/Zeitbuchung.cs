using System;
using Evrolor.Zeiterfassung.Data;

namespace EvroLor.Utils
{
    /// <summary>
    /// A booked period of a day in the monthly report.
    /// </summary>
    public class Zeitbuchung
    {
        public DateTimeOffset von { get; set; }

        public DateTimeOffset bis { get; set; }

        public TimeSpan dauer { get; set; }

        public ZeitTyp zeittyp { get; set; }

        public bool korrekturbuchung { get; set; }
    }
}
