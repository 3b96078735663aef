namespace EvroLor.Utils
{
    /// <summary>
    /// A kind of calendar entry (leave, sickness, overtime made, ...). What kind of type it is
    /// follows from its class (CalClass, e.g. SICKNESS or OVERTIME_MADE).
    /// </summary>
    public class CalendarEntryType
    {
        public int ID { get; set; }

        public string AbsName { get; set; }

        public CalendarEntryClass ClassLabel { get; set; }

        public bool IsDeleted { get; set; }

        public bool VisibleInApp { get; set; }

        /// <summary>
        /// Colours as ARGB values.
        /// </summary>
        public int ForeColor { get; set; }

        public int BackColor { get; set; }

        /// <summary>
        /// Entries with a lower priority may overlap others without being cut.
        /// </summary>
        public int prioritaet { get; set; }

        /// <summary>
        /// An absence; otherwise the entry counts as presence.
        /// </summary>
        public bool IsAbsence { get; set; }

        /// <summary>
        /// Entries of the type are shown even where entries of other users are hidden.
        /// </summary>
        public bool IgnoreVisibleALTA { get; set; }

        /// <summary>
        /// Entries of the type are written to the Exchange calendars.
        /// </summary>
        public bool DoExchangeEntry { get; set; }

        /// <summary>
        /// Entries of the type switch on the out-of-office reply.
        /// </summary>
        public bool OutOfOfficeMail { get; set; }

        /// <summary>
        /// Whether the days of the type are limited, by which rule (LimitType) and to how many
        /// (LimitValue).
        /// </summary>
        public bool LimitPossible { get; set; }

        public int LimitType { get; set; }

        public double? LimitValue { get; set; }

        /// <summary>
        /// What happens when an entry goes over the limit.
        /// </summary>
        public EntryCreationWarningLevel NotificationTypeWarningLevel { get; set; }

        /// <summary>
        /// The id of the class; setting it replaces the class.
        /// </summary>
        public string CalClass
        {
            get { return ClassLabel != null ? ClassLabel.CalendarEntryClassID : null; }
            set { ClassLabel = new CalendarEntryClass(ClassLabel != null ? ClassLabel.Name : "-", value); }
        }

        public bool IsSickness
        {
            get { return CalClass == "SICKNESS"; }
        }

        public bool IsOvertime
        {
            get { return CalClass == CalendarEntryList.OvertimeMadeClass || CalClass == CalendarEntryList.OvertimeTakenClass; }
        }

        /// <summary>
        /// Overtime paid out.
        /// </summary>
        public bool IstAusZahlung
        {
            get { return CalClass == "ZE_MOD_AUSZAHLUNG"; }
        }
    }
}
