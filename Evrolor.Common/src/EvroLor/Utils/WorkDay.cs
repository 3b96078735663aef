using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A day of the working week with its working minutes and the percentage a leave day on it
    /// deducts.
    /// </summary>
    public class WorkDay
    {
        public WorkWeekDay WeekDay { get; private set; }

        public int WorkTime { get; set; }

        public int AbzugProzent { get; set; }

        public WorkDay(WorkWeekDay weekDay, int workTime)
        {
            WeekDay = weekDay;
            WorkTime = workTime;
        }

        internal DayOfWeek DayOfWeek
        {
            get { return (DayOfWeek)((int)WeekDay % 7); }
        }
    }
}
