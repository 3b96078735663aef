using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// Calendar entries with the overtime sums over them. Overtime minutes are stored as
    /// positive numbers; entries of class OVERTIME_MADE add them, entries of class
    /// OVERTIME_TAKEN take them off, all others count 0.
    /// </summary>
    public class CalendarEntryList : List<CalendarEntry>
    {
        public const string OvertimeMadeClass = "OVERTIME_MADE";
        public const string OvertimeTakenClass = "OVERTIME_TAKEN";

        /// <summary>
        /// Holidays shown together with the entries (e.g. the user's region holidays).
        /// </summary>
        public CalendarDateList CalendarDates { get; } = new CalendarDateList();

        private int SumMinutes(string calClass)
        {
            return this.Where(e => e.Type != null && e.Type.CalClass == calClass).Sum(e => e.OverTimeMinutes);
        }

        public decimal OvertimeMadeInHours
        {
            get { return SumMinutes(OvertimeMadeClass) / 60m; }
        }

        public decimal OvertimeTakenInHours
        {
            get { return SumMinutes(OvertimeTakenClass) / 60m; }
        }

        /// <summary>
        /// Overtime made minus overtime taken.
        /// </summary>
        public int TotalOvertimeMinutes
        {
            get { return SumMinutes(OvertimeMadeClass) - SumMinutes(OvertimeTakenClass); }
        }

        public decimal TotalOvertimeInHours
        {
            get { return TotalOvertimeMinutes / 60m; }
        }
    }
}
