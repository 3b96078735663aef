using System;
using Evrolor.Common.Core;

namespace EvroLor.Utils
{
    /// <summary>
    /// A precalculated day of a user: the working minutes and the shift of the day. A day with
    /// working time is a work day.
    /// </summary>
    public class WorkDayShadow
    {
        public ulong Id { get; private set; }

        public DateTime Date { get; private set; }

        public int WorkTime { get; private set; }

        public ulong? SchichtenId { get; private set; }

        public string SchichtenName { get; private set; }

        public int? SchichteBackground { get; private set; }

        public WorkDayShadow(ulong id, DateTime date, int workTime)
        {
            Id = id;
            Date = date;
            WorkTime = workTime;
        }

        public WorkDayShadow(ulong id, DateTime date, int workTime, ulong schichtId, string schichtName, int schichtColor)
            : this(id, date, workTime)
        {
            SchichtenId = schichtId;
            SchichtenName = schichtName;
            SchichteBackground = schichtColor;
        }

        /// <summary>
        /// A day from the shift plan; the row keeps the shift's group name and background colour.
        /// </summary>
        public WorkDayShadow(ulong id, DateTime date, int workTime, Schicht schicht)
            : this(id, date, workTime)
        {
            SchichtenId = schicht.Id;
            SchichtenName = schicht.GruppeName;
            SchichteBackground = schicht.hFarbe;
        }

        public bool IsWorkDay
        {
            get { return WorkTime > 0; }
        }
    }
}
