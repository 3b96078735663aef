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

        /// <summary>
        /// The sync-service entry the program itself reports errors of the service list under.
        /// </summary>
        public static SyncService Instance { get; } = new SyncService();

        /// <summary>
        /// The name of the Windows service the sync service (GalriNex.exe) is installed as.
        /// </summary>
        public string serviceName { get; set; } = "GalriNex";

        /// <summary>
        /// Whether the Windows account of the program may ask the service's host for the
        /// service's state; cleared when asking fails.
        /// </summary>
        public bool IHaveRight { get; set; } = true;

        /// <summary>
        /// Logs an error of the service list as an error of the program's log.
        /// </summary>
        public void ServuceError(string message)
        {
            EvroLor.Utils.Data.BL.AppLogManager.Error("SyncService: " + message);
        }
    }
}
