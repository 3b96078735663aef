namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// A holiday falling on a user's day. Multiplier is the part of a leave day the day still
    /// costs (0 for a full holiday, 0.5 for a half one).
    /// </summary>
    public class TimeTableHoliday
    {
        public string Name { get; set; }

        public double Multiplier { get; set; }

        /// <summary>
        /// A day that still costs leave is (partly) worked; a full holiday is not.
        /// </summary>
        public bool IsWorkDay
        {
            get { return Multiplier > 0; }
        }
    }
}
