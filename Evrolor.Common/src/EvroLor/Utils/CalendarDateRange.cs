using System.Collections.Generic;

namespace EvroLor.Utils
{
    /// <summary>
    /// Consecutive days of a date list that carry the same name (e.g. one school holiday); its
    /// first and last date.
    /// </summary>
    public class CalendarDateRange
    {
        public CalendarDate StartDate { get; set; }

        public CalendarDate EndDate { get; set; }
    }

    public class CalendarDateRangeList : List<CalendarDateRange>
    {
    }
}
