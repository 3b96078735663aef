namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A project time can be booked on, as offered to a user (a row of TimeTableProject); the
    /// optional flags and colours are null when not stored.
    /// </summary>
    public class TimeTableProject
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }

        public bool? IsAbsence { get; set; }

        public bool? IsOutOfOffice { get; set; }

        public bool? IsCustom { get; set; }

        public int? BackColor { get; set; }

        public int? ForeColor { get; set; }

        public bool? SyncExchange { get; set; }

        public bool? SendMail { get; set; }

        /// <summary>
        /// Project 0 stands for "no project".
        /// </summary>
        public bool IsEmptyProject
        {
            get { return ID == 0; }
        }
    }
}
