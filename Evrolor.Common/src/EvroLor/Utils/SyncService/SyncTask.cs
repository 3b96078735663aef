namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// One line of the task overview of the sync service: the setting that switches the task, its
    /// state, and how many jobs it has.
    /// </summary>
    public class SyncTask
    {
        public SyncSettingsTyp SyncSettingTyp { get; set; }

        public SyncSettingsEnum SyncSettingName { get; set; }

        public SyncTaskActivity Activity { get; set; }

        public int Count { get; set; }

        public string Details { get; set; }

        /// <summary>
        /// The title the settings tab shows for the task.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Switched on (true) or off.
        /// </summary>
        public void SetStatus(bool aktiv)
        {
            Activity = aktiv ? SyncTaskActivity.Aktiv : SyncTaskActivity.Inaktiv;
        }
    }
}
