using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroLor.Utils
{
    /// <summary>
    /// The days of a working week.
    /// </summary>
    public class WorkDayList : List<WorkDay>
    {
        /// <summary>
        /// The days of the week with working time.
        /// </summary>
        public List<DayOfWeek> WeekDays
        {
            get { return this.Where(d => d.WorkTime > 0).Select(d => d.DayOfWeek).ToList(); }
        }
    }
}
