using System;
using Evrolor.Zeiterfassung.Data;

namespace EvroLor.Utils
{
    /// <summary>
    /// A booking of the time tracking: a start or an end at a point in time, with its kind,
    /// customer and project.
    /// </summary>
    public class TimeTableEntry
    {
        public long ID { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        /// <summary>
        /// When the booking was written to the database.
        /// </summary>
        public DateTimeOffset DBTimeStamp { get; set; }

        public bool IsStart { get; set; }

        /// <summary>
        /// A booking from a check-in/check-out terminal.
        /// </summary>
        public bool IsCheckInOut { get; set; }

        /// <summary>
        /// Set when the booking goes beyond the maximum working time, null when not checked.
        /// </summary>
        public bool? IsMehrMaxArtbeitZeit { get; set; }

        public TimeTableType Type { get; set; }

        public long KundeID { get; set; }

        public TimeTableProject Project { get; set; }

        /// <summary>
        /// A booking asked for but not yet approved; it does not count as working time.
        /// </summary>
        public bool IsPending { get; set; }

        public string Comment { get; set; }
    }
}
