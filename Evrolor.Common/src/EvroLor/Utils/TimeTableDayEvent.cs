using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A calendar entry as the time tracking sees it on a day: what kind of event it is, which
    /// part of the day it takes and whether it counts as working time.
    /// </summary>
    public class TimeTableDayEvent
    {
        public enum EventType
        {
            Unkown = 0,
            LeaveSubAbsence,
            LeaveModPresence,
            Sick,
            SickWithWorkTime,
            AbsenceOnDays,
            AbsenceOnTime,
            UserOvertimeAddOn,
            SollzeitSave
        }

        public EventType Class { get; set; }

        public EventTimeTypes TimeType { get; set; }

        public string Caption { get; set; }

        public string Comment { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public bool IsWorkTime { get; set; }

        /// <summary>
        /// Colours of the entry type as ARGB values.
        /// </summary>
        public int BackColor { get; set; }

        public int ForeColor { get; set; }

        /// <summary>
        /// The target time saved for the day (events of class SollzeitSave).
        /// </summary>
        public TimeSpan? SollZeit { get; set; }
    }

    /// <summary>
    /// The kinds of day events by their short names.
    /// </summary>
    public static class EventClass
    {
        public const TimeTableDayEvent.EventType Unkown = TimeTableDayEvent.EventType.Unkown;
        public const TimeTableDayEvent.EventType LeaveSubAbsence = TimeTableDayEvent.EventType.LeaveSubAbsence;
        public const TimeTableDayEvent.EventType LeaveModPresence = TimeTableDayEvent.EventType.LeaveModPresence;
        public const TimeTableDayEvent.EventType Sick = TimeTableDayEvent.EventType.Sick;
        public const TimeTableDayEvent.EventType SickWithWorkTime = TimeTableDayEvent.EventType.SickWithWorkTime;
        public const TimeTableDayEvent.EventType AbsenceOnDays = TimeTableDayEvent.EventType.AbsenceOnDays;
        public const TimeTableDayEvent.EventType AbsenceOnTime = TimeTableDayEvent.EventType.AbsenceOnTime;
        public const TimeTableDayEvent.EventType UserOvertimeAddOn = TimeTableDayEvent.EventType.UserOvertimeAddOn;
    }
}
