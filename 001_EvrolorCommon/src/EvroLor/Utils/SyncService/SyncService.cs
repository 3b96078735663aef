namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// One installed sync service (a row of SyncServices): the host it runs on, the database it
    /// works on and whether it runs its jobs.
    /// </summary>
    public class SyncService
    {
        public int syncServiceId { get; set; }

        public string HostName { get; set; }

        public string IP { get; set; }

        public SyncSerciceStatus Status { get; set; }

        public SyncServiceActivity Activity { get; set; }

        public string Version { get; set; }

        public string SqlServer { get; set; }

        public string DbName { get; set; }
    }
}
