using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// The part of the day a calendar entry takes: ALL_DAY, MORNING or AFTERNOON. Ordered by
    /// its id.
    /// </summary>
    public class CalendarEntryDayTime : IComparable<CalendarEntryDayTime>, IComparable
    {
        public string ID { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The user-defined span of a time-tracking absence (from/to times instead of a part of
        /// the day).
        /// </summary>
        public bool IstOverTimeCustom { get; set; }

        public CalendarEntryDayTime(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public int CompareTo(CalendarEntryDayTime other)
        {
            return other == null ? 1 : string.CompareOrdinal(ID, other.ID);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as CalendarEntryDayTime);
        }
    }
}
