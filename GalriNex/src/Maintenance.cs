/*
 * Runs one maintenance pass and reports it in the application log under the Maintenance job. It
 * writes a start entry, then one entry for the result of the index rebuild: Info when
 * IndexesRebuild returns true, Error when it returns false.
 */
using System;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;

namespace GalriNex
{
    /// <summary>
    /// The nightly upkeep of the database (job Maintenance, queued daily at 03:00 by
    /// AddMaintenanceJob): the indexes of all tables are rebuilt.
    /// </summary>
    public class Maintenance
    {
        public static void Start(SyncService service)
        {
            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.Maintenance, service.HostName + ": Maintenance, start");
            try
            {
                if (Facade.Instance.IndexesRebuild())
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.Maintenance, service.HostName + ": Maintenance, indexes rebuilt");
                else
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.Maintenance, service.HostName + ": Maintenance, indexes not rebuilt");
            }
            catch (Exception ex)
            {
                // An exception from the rebuild is logged with its message and stack trace instead
                // of leaving Start, so a failed run shows up only as this Error entry.
                AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.Service, service.syncServiceId, (int)SyncServiceJobs.Maintenance, service.HostName + ": Maintenance error, Windows Message: " + ex.Message, ex.StackTrace);
            }
        }
    }
}
