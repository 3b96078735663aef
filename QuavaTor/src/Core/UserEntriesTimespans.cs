using System;
using System.Collections.Generic;

namespace QuavaTor.Core
{
    public class UserEntriesTimespans
    {
        /// <summary>
        /// Alle Tage des Zeitraums in dem diese (mit diesem Objekt assoziierten) Zeitpunkte liegen.
        /// </summary>
        public List<DateTime> AllDays = new List<DateTime>();

        /// <summary>
        /// Dictionary welches User-ID auf Liste von Zeitspannen mappt.
        /// </summary>
        public Dictionary<UInt64, List<Tuple<DateTime, DateTime>>> Associations = new Dictionary<ulong, List<Tuple<DateTime, DateTime>>>();

        /// <summary>
        /// Keeps the caller's list and dictionary themselves, not copies, so later changes by the
        /// caller show here. The field initializers are discarded.
        /// </summary>
        public UserEntriesTimespans(List<DateTime> days, Dictionary<UInt64, List<Tuple<DateTime, DateTime>>> userTimeSpans)
        {
            this.AllDays = days;
            this.Associations = userTimeSpans;
        }
    }
}
