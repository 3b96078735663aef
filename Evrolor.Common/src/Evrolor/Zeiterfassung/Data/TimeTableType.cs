namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A row of TimeTableType: a kind of time booking with its display colours (ARGB, optional).
    /// </summary>
    public class TimeTableType
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool IsAbsence { get; set; }

        public bool IsOutOfOffice { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsVisible { get; set; }

        public bool IsCustom { get; set; }

        public int? BackColor { get; set; }

        public int? ForeColor { get; set; }

        public bool SyncExchange { get; set; }

        public bool SendMail { get; set; }
    }
}
