using System;
using System.Collections.Generic;
using System.Linq;
using Evrolor.Common;

namespace EvroLor.Utils
{
    /// <summary>
    /// One day of the monthly report: target and booked time, breaks, and the bookings and
    /// absences of the day.
    /// </summary>
    public class AuswertungMonatsberichtTagDto
    {
        public DateTime tagesdatum { get; set; }

        public TimeSpan Tagesarbeitszeit { get; set; }

        public TimeSpan SollTagesarbeitszeit { get; set; }

        public TimeSpan DiffTagesarbeitszeit { get; set; }

        public bool keineArbeitszeitGeplant { get; set; }

        public bool IsFeiertag { get; set; }

        public bool anwesenheit { get; set; }

        public bool abwesenheit { get; set; }

        /// <summary>
        /// Breaks booked on the day.
        /// </summary>
        public TimeSpan ReinePausenzeit { get; set; }

        /// <summary>
        /// The break deducted automatically, null when none applies.
        /// </summary>
        public TimeSpan? DauerAutomatischerPausenabzug { get; set; }

        public List<Zeitbuchung> zeitbuchungen { get; set; } = new List<Zeitbuchung>();

        /// <summary>
        /// The absences of the day by name with the time they count for.
        /// </summary>
        public List<KeyValuePair<string, TimeSpan>> abwesenheiten { get; set; } = new List<KeyValuePair<string, TimeSpan>>();

        /// <summary>
        /// The booked time per kind of time, e.g. "Arbeit 7:30, Dienstreise 1:00"; with
        /// industrieZeit in decimal hours.
        /// </summary>
        public string AnwesenheitsEntryDetailsKumuliert(bool industrieZeit)
        {
            return Kumuliert(zeitbuchungen.Where(b => b.zeittyp != null)
                                          .Select(b => new KeyValuePair<string, TimeSpan>(b.zeittyp.Bezeichnung, b.dauer)),
                             industrieZeit);
        }

        /// <summary>
        /// The absences of the day per name, as AnwesenheitsEntryDetailsKumuliert.
        /// </summary>
        public string AbwesenheitsdetailsKummuliert(bool industrieZeit)
        {
            return Kumuliert(abwesenheiten, industrieZeit);
        }

        private static string Kumuliert(IEnumerable<KeyValuePair<string, TimeSpan>> teile, bool industrieZeit)
        {
            return string.Join(", ", teile.GroupBy(t => t.Key)
                                          .Select(g => g.Key + " " + TimeSpanUtil.getTimespanFormatted(new TimeSpan(g.Sum(t => t.Value.Ticks)), industrieZeit)));
        }
    }
}
