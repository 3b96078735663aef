namespace EvroLor.Utils
{
    /// <summary>
    /// A calendar entry type as lists of types show it.
    /// </summary>
    public class CalendarEntryTypeVM
    {
        public CalendarEntryType Type { get; private set; }

        public CalendarEntryTypeVM(CalendarEntryType type)
        {
            Type = type;
        }

        public int ID
        {
            get { return Type.ID; }
        }

        public string AbsName
        {
            get { return Type.AbsName; }
        }

        /// <summary>
        /// The choices of the notification rules dialog: whether a mail goes out when an entry of
        /// the type is applied for, approved, refused or cancelled.
        /// </summary>
        public bool RuleAPPLICATION { get; set; }

        public bool RuleAPPROVAL { get; set; }

        public bool RuleDISAPPROVAL { get; set; }

        public bool RuleCANCELATION { get; set; }

        private bool isChecked;

        /// <summary>
        /// Whether entries of the type need approval for the user edited; a change marks
        /// IsCheckedChanged.
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    IsCheckedChanged = true;
                }
            }
        }

        public bool IsCheckedChanged { get; set; }
    }
}
