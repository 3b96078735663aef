using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// An action on a time stamp (a row of TimeTableActions): what was done or requested, its
    /// state, the new time it asks for, and who made it when.
    /// </summary>
    public class TimeTableAction
    {
        public long TimeStampID { get; set; }

        public TimeTableActionTypes ActionType { get; set; }

        public TimeTableActionStates ActionState { get; set; }

        public DateTimeOffset? TimeStampNewValue { get; set; }

        public string Comment { get; set; }

        public ulong ErstelltUserID { get; set; }

        public DateTimeOffset? ErstelltAm { get; set; }
    }
}
