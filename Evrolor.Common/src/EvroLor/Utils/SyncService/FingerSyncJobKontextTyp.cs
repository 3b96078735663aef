namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// The three kinds of fingerprint jobs, as the ContextTyp of a FingerJob.
    /// </summary>
    public static class FingerSyncJobKontextTyp
    {
        /// <summary>
        /// A run at once (the sync service collects the bookings of the readers immediately).
        /// </summary>
        public const int SendUsers = 1;

        public const int DeleteRecords = 2;

        public const int Reboot = 3;
    }
}
