using System;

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
    }
}
