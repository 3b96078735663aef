namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// How often a job runs, as stored (interval of SyncJobs). The program names it
    /// EvroLor.Utils.SyncService.Interval. The sync service tests for OneTime and SingleEvent
    /// where the program writes Einmal and OUTDATEORBIRTHDAY.
    /// </summary>
    public enum Interval
    {
        Sofort = 0,
        Einmal = 1,
        Täglich = 2,
        Wöchentlich = 3,
        Monatlich = 4,
        Jährlich = 5,
        OUTDATEORBIRTHDAY = 6,
        OneTime = 7,
        SingleEvent = 8,
        // report periods the report options also know
        TwoWeek = 9,
        Quarter = 10
    }
}
