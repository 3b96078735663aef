namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// Whether a sync service runs its jobs (column activity of SyncServices). A new service waits
    /// until it is started.
    /// </summary>
    public enum SyncServiceActivity
    {
        Stop = 0,
        Start = 1
    }

    /// <summary>
    /// State a sync service reports (column status of SyncServices).
    /// </summary>
    public enum SyncSerciceStatus
    {
        unknow = 0,
        OK = 1,
        running = 2,
        stopped = 3
    }

    /// <summary>
    /// What an object linked to a job (SyncJobs_has_Object) is. Links below 50 describe the report
    /// and are rewritten when the job is saved; links from 50 on are kept.
    /// </summary>
    public enum SyncJobHasObjectTyp
    {
        UserOfReport = 1,
        OrgUnitOfReport = 2,
        CalendarEntryTypesOfReport = 3,
        CalendarEntryChangesOfReport = 4,
        AnAbwesenheit = 5,
        SkillOfReport = 6,
        BerichtTemplateUser = 7,
        BerichtSentList = 50
    }

    /// <summary>
    /// Log contexts of the exchange sync, numbered as the jobs they log for.
    /// </summary>
    public enum EvroLorSyncJobs
    {
        service_start = SyncServiceJobs.EWSSyncronization,
        postman_ooo = SyncServiceJobs.OutOfOffice
    }

    /// <summary>
    /// Log contexts of the report jobs, numbered as the report jobs they log for.
    /// </summary>
    public enum SyncServiceUserAktionen
    {
        UMBerichtUnMit = SyncServiceJobs.UMBericht,
        ZEBerichtUnMit = SyncServiceJobs.ZEBericht
    }

    /// <summary>
    /// Where a log entry of the sync service comes from, numbered as the job it logs for.
    /// </summary>
    public enum SyncLogSource
    {
        FingerReader = SyncServiceJobs.FingerPeriod
    }

    /// <summary>
    /// Numbered messages of the exchange sync.
    /// </summary>
    public enum SyncServiceErrorID
    {
        _103_EWSGeneralInformation = 103,
        _104_EWSOOOMsgInfromation = 104
    }

    /// <summary>
    /// Whether a task of the sync service is switched on.
    /// </summary>
    public enum SyncTaskActivity
    {
        Inaktiv = 0,
        Aktiv = 1
    }
}
