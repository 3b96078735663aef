namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// State of a job (status of SyncJobs). The database marks deleted jobs with 1; the sync
    /// service takes up the jobs with status 3 whose next date has passed and marks the one it
    /// runs with 4. Every name for a job that waits for its date is therefore 3.
    /// </summary>
    public enum JobStatus
    {
        /// <summary>
        /// No further run: the job has no next date.
        /// </summary>
        Stop = 2,

        InQueue = 3,
        Stop_ReadyToSend = InQueue,
        Ready = InQueue,

        Running = 4,

        /// <summary>
        /// A job whose date has passed and whose mail is sent.
        /// </summary>
        Stop_Sended_OK = 5,

        Error = 6
    }
}
