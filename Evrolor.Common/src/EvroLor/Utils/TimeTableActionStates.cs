namespace EvroLor.Utils
{
    /// <summary>
    /// State of a request on a time stamp (leave, leave cancellation, end-point correction):
    /// open, approved, rejected, or answered by a deduction booking.
    /// </summary>
    public enum TimeTableActionStates
    {
        Antrag = 0,
        Genehmigt,
        Ablehnung,
        AbbuchungErstellt
    }

    public static class TimeTableActionStatesExtensions
    {
        /// <summary>
        /// An open request, or one answered by a deduction booking, keeps the month open.
        /// </summary>
        public static bool IsCountedAsPending(this TimeTableActionStates state)
        {
            return state == TimeTableActionStates.Antrag || state == TimeTableActionStates.AbbuchungErstellt;
        }

        /// <summary>
        /// An approved request has replaced the time stamp, so the stamp no longer counts.
        /// </summary>
        public static bool IsCountedAsDeleted(this TimeTableActionStates state)
        {
            return state == TimeTableActionStates.Genehmigt;
        }
    }
}
