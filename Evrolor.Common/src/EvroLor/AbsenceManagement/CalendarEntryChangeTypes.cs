namespace EvroLor.AbsenceManagement
{
    /// <summary>
    /// The kinds of change of a calendar entry, as stored in CalendarEntryChangeType. The status
    /// of an entry is the kind of its latest change that has a display priority.
    /// </summary>
    public static class CalendarEntryChangeTypes
    {
        public const string CREATE = "CREATE";
        public const string PLAN = "PLAN";
        public const string APPLICATION = "APPLICATION";
        public const string PARTIALAPPROVAL = "PARTIALAPPROVAL";
        public const string DEPUTYAPPROVAL = "DEPUTYAPPROVAL";
        public const string APPROVAL = "APPROVAL";
        public const string DEPUTYDISAPPROVAL = "DEPUTYDISAPPROVAL";
        public const string DISAPPROVAL = "DISAPPROVAL";
        public const string CANCELAPPLICATION = "CANCELAPPLICATION";
        public const string CANCELAPPROVAL = "CANCELAPPROVAL";
        public const string CANCELATION = "CANCELATION";

        /// <summary>
        /// Changes of the entry's data; they leave its status as it is.
        /// </summary>
        public const string CHANGE = "CHANGE";
        public const string DELETE = "DELETE";
    }
}
