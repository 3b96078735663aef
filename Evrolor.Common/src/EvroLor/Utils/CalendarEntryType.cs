using System.Collections.Generic;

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
        /// Whether the type is shown (visible column); null when it is not set.
        /// </summary>
        public bool? Visible
        {
            get { return VisibleInApp; }
        }

        /// <summary>
        /// The short name written into the cells of the calendars (shortName column, else the
        /// first two letters of the name).
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Colours as ARGB values.
        /// </summary>
        public int ForeColor { get; set; }

        public int BackColor { get; set; }

        /// <summary>
        /// Entries with a lower priority may overlap others without being cut.
        /// </summary>
        private int prioritaetValue;

        /// <summary>
        /// Changing it marks the type changed (isChanged).
        /// </summary>
        public int prioritaet
        {
            get { return prioritaetValue; }
            set
            {
                if (prioritaetValue != value)
                {
                    isChanged = true;
                }
                prioritaetValue = value;
            }
        }

        /// <summary>
        /// Changed in a list since loading, to be saved.
        /// </summary>
        public bool isChanged { get; set; }

        /// <summary>
        /// The priorities a list offers for the type.
        /// </summary>
        public List<int> prioList { get; set; } = new List<int>();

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

        /// <summary>
        /// A one-off overtime credit.
        /// </summary>
        public bool IstGutSchrift
        {
            get { return CalClass == "ZE_GUT_SCHRIFT"; }
        }

        /// <summary>
        /// A reduction of the overtime account.
        /// </summary>
        public bool IstReduzierung
        {
            get { return CalClass == "ZE_REDUZIERUNG"; }
        }

        /// <summary>
        /// A surcharge booking (classes ZUSCHLAGE_...).
        /// </summary>
        public bool IstZuschlageEntry
        {
            get { return CalClass != null && CalClass.StartsWith("ZUSCHLAGE_"); }
        }

        /// <summary>
        /// Taxed surcharges paid out.
        /// </summary>
        public bool IstZuschlageTaxAuszahlung
        {
            get { return CalClass == "ZUSCHLAGE_TAX_AUS"; }
        }

        /// <summary>
        /// Tax-free surcharges paid out.
        /// </summary>
        public bool IstZuschlageTaxFreeAuszahlung
        {
            get { return CalClass == "ZUSCHLAGE_FREE_AUS"; }
        }

        /// <summary>
        /// Taxed surcharges moved to the time account.
        /// </summary>
        public bool IstZuschlageTaxConvert
        {
            get { return CalClass == "ZUSCHLAGE_TAX_CONV"; }
        }

        /// <summary>
        /// Tax-free surcharges moved to the time account.
        /// </summary>
        public bool IstZuschlageTaxFreeConvert
        {
            get { return CalClass == "ZUSCHLAGE_FREE_CONV"; }
        }

        /// <summary>
        /// An absence of whole days counted by the time tracking.
        /// </summary>
        public bool IsZeAbsenceDays
        {
            get { return CalClass == "ZE_MOD_ABSENCE_DAYS"; }
        }

        /// <summary>
        /// Whether a deputy is asked for when an entry of this type is made.
        /// </summary>
        public DeputyTypesOfActivation DeputyActivation { get; set; }

        /// <summary>
        /// The status a new entry of this type starts with (WndCalendarEntry).
        /// </summary>
        public CalendarEntryChange DefaultStatus { get; set; } = new CalendarEntryChange("APPLICATION");

        /// <summary>
        /// Entries of this type may also be made as a plan.
        /// </summary>
        public bool PlanMode { get; set; }

        /// <summary>
        /// Chosen in a list of types (report options).
        /// </summary>
        public bool IstSelected { get; set; }

        /// <summary>
        /// Totals of one user's entries of this type (WndEntryOverview): planned, created and
        /// approved.
        /// </summary>
        public decimal CounterPlaned { get; set; }

        public decimal CounterCreated { get; set; }

        public decimal CounterApproved { get; set; }
    }
}
