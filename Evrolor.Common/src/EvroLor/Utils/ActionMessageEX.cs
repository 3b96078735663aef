namespace EvroLor.Utils
{
    /// <summary>
    /// A message to show the user about an entry, possibly a question the user may choose not
    /// to be asked again.
    /// </summary>
    public class ActionMessageEX
    {
        public AType ActionType { get; set; }

        public string ShortText { get; set; }

        public string LongText { get; set; }

        public AbsenceUser AssociatedUser { get; set; }

        public ActionMessageTyp dontAskTyp { get; set; }

        /// <summary>
        /// What the entry check that raised the message decided for the entry.
        /// </summary>
        public EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio CheckCalenderEntryPrio { get; set; }
    }
}
