namespace EvroLor.Utils
{
    /// <summary>
    /// The current status of a calendar entry: the id of its latest displayed change.
    /// </summary>
    public class CalendarEntryActualStatus
    {
        public string StringId { get; set; }

        /// <summary>
        /// The status as the lists show it (localised).
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Set on a CANCELAPPLICATION that withdraws a still open application.
        /// </summary>
        public bool IsApplication_Cancelation { get; set; }

        public CalendarEntryActualStatus(string stringId)
        {
            StringId = stringId;
        }
    }
}
