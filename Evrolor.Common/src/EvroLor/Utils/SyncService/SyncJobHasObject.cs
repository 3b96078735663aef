namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// An object linked to a job (a row of SyncJobs_has_Object): a user, unit, entry type, ... by
    /// its numeric ID, or by a text ID.
    /// </summary>
    public class SyncJobHasObject
    {
        public SyncJobHasObjectTyp ObjectTyp { get; set; }

        public ulong ObjectId { get; set; }

        public string ObjectStringId { get; set; }
    }
}
