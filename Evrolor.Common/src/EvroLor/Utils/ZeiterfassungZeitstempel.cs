using System;
using Evrolor.Zeiterfassung.Data;

namespace EvroLor.Utils
{
    /// <summary>
    /// A booking as the month closing matches start and end bookings.
    /// </summary>
    public class ZeiterfassungZeitstempel
    {
        public TimeTableEntry Entry { get; private set; }

        public ZeiterfassungZeitstempel(TimeTableEntry entry)
        {
            Entry = entry;
        }

        public DateTimeOffset TimeStamp
        {
            get { return Entry.TimeStamp; }
        }

        /// <summary>
        /// The kind of time booked (0 working time, 1 break, others activity types).
        /// </summary>
        public int TimeTableTypeId
        {
            get { return Entry.Type != null ? Entry.Type.ID : 0; }
        }

        public bool IstStart
        {
            get { return Entry.IsStart; }
        }

        public TimeTableProject Projekt
        {
            get { return Entry.Project; }
        }

        public ulong KundeId
        {
            get { return (ulong)Entry.KundeID; }
        }
    }
}
