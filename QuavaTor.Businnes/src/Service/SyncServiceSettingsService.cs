/*
 * Connects the client and the background sync service to the settings database, mostly through
 * static pass-through calls. Refresh methods reconcile UI-bound ObservableCollections in place:
 * stale items are removed, matched items get fields copied, and new ones are appended.
 * Job-creation methods build a SyncServiceJob, compute NextTermin from its IntervalObject and save
 * it to get an id. Only then do they write per-job settings and objects keyed by that id, which
 * UpdateSettingsOfJob and GetNextSyncServiceJob read back. The logged user from MitarbeiterService
 * is recorded as owner or actor on most writes. Fingerprint bookings become time entries in two
 * guarded stages that report errors into a caller's list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;
using EvroLor.Utils;
using EvroLor.Utils.API.FP9200;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Property;
using EvroLor.Utils.SyncService;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;

namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Every member is static and the class declares no fields, so no state is kept between calls.
    /// Each call reads current rows through SyncServiceSettingsDB, Facade, SyncManager or
    /// AppLogManager, and collections passed by the caller are the only objects it updates in
    /// place.
    /// </summary>
    public class SyncServiceSettingsService
    {
        #region FingerData

        /// <summary>
        /// Returns the persons stored for one reader, identified by its machineId, exactly as the
        /// database layer delivers them.
        /// </summary>
        public static List<FingerPerson> GetFingerPersonOfDevice(int machineId)
        {
            return SyncServiceSettingsDB.GetFingerPersonOfDevice(machineId);
        }

        /// <summary>
        /// Stores one person record under the given reader's machineId. Whether an existing row is
        /// replaced or a second one added is decided by the database layer.
        /// </summary>
        public static void SaveFingerPersonToSQL(int machineId, FingerPerson user)
        {
            SyncServiceSettingsDB.SaveFingerPersonToSQL(machineId, user);
        }

        /// <summary>
        /// Removes one person from one reader. The pair of machineId and userId identifies the row,
        /// so the same user on another reader is not touched by this call.
        /// </summary>
        public static void DeleteFingerPersonToSQL(int machineId, ulong userId)
        {
            SyncServiceSettingsDB.DeleteFingerPersonToSQL(machineId, userId);
        }

        /// <summary>
        /// A template marked as not existing is deleted rather than saved, so one call mirrors the
        /// device state.
        /// </summary>
        public static void SaveFingerDataToSQL(FingerData fingerData)
        {
            // Only UserId and Position reach the delete call, so on that branch every other field
            // of fingerData, including any template bytes it carries, is ignored.
            if (fingerData.IsExists)
                SyncServiceSettingsDB.SaveFingerDataToSQL(fingerData);
            else
            {
                SyncServiceSettingsDB.DeleteFingerData(fingerData.UserId, fingerData.Position);
            }
        }

        /// <summary>
        /// Deletes by user and finger position only. No machineId is passed, so the row is
        /// identified independently of the reader it came from.
        /// </summary>
        public static void DeleteFingerData(ulong userId, int position)
        {
            SyncServiceSettingsDB.DeleteFingerData(userId, position);
        }

        /// <summary>
        /// Returns the raw template bytes for one finger position of one user. The bytes are passed
        /// through unchanged and are not interpreted here.
        /// </summary>
        public static byte[] GetOneFingerDataOfUser(ulong userId, int position)
        {
            return SyncServiceSettingsDB.GetOneFingerDataOfUser(userId, position);
        }

        #endregion

        #region SyncService

        /// <summary>
        /// IPAddress.Parse throws FormatException on an unparsable string. Comparing parsed
        /// addresses treats different textual forms of the same address as equal.
        /// </summary>
        public static bool IsSameIPAddress(string ip1, string ip2)
        {
            // ip1 is parsed first, so a bad ip1 throws before ip2 is looked at. A null argument
            // makes Parse throw ArgumentNullException rather than FormatException.
            IPAddress node = IPAddress.Parse(ip1);
            IPAddress address2 = IPAddress.Parse(ip2);

            return node.Equals(address2);
        }

        /// <summary>
        /// Finds this machine's service by matching its local IP against the stored IPs. The first
        /// match wins, and the method returns null when none matches.
        /// </summary>
        public static SyncService GetMySyncService()
        {
            // Stays null unless the loop finds a match, so an empty service table yields null
            // without any IP being parsed.
            SyncService syncService = null;
            // The full service list is read on every call; nothing is cached between calls.
            var syncServices = SyncServiceSettingsDB.GetSyncServices();
            // The local address goes in as the first argument of IsSameIPAddress. If it cannot be
            // parsed, the first loop pass throws, and the exception escapes to the caller.
            string ipAdress = LocalSystemUtil.GetLocalIPAddress();
            foreach (SyncService service in syncServices)
            {
                // Each stored IP is parsed in turn, so one stored row with an unparsable IP throws
                // FormatException and ends the search, even if a later row would have matched.
                if (IsSameIPAddress(ipAdress, service.IP))
                {
                    syncService = service;
                    break;
                }
            }

            return syncService;
        }

        /// <summary>
        /// Upserts by IP rather than by id. On a match, the stored id is copied onto the passed
        /// object before the update, so a caller's id is overwritten.
        /// </summary>
        public static void UpdateSyncService(SyncService service)
        {
            // The whole table is loaded and scanned in memory, so the cost grows with the number
            // of registered services.
            var syncServices = SyncServiceSettingsDB.GetSyncServices();
            SyncService thisSyncService = null;

            foreach (SyncService item in syncServices)
            {
                // service.IP is parsed only when at least one stored service exists. With an empty
                // table the method goes straight to AddSyncService, and the IP is never checked.
                if (IsSameIPAddress(service.IP, item.IP))
                {
                    thisSyncService = item;
                    break;
                }
            }

            if (thisSyncService != null)
            {
                // Example: a caller passes id 0 with the IP of the stored row whose id is 7. The
                // id becomes 7, and that row is updated instead of a second row with the same IP
                // being added.
                service.syncServiceId = thisSyncService.syncServiceId;
                SyncServiceSettingsDB.UpdateSyncService(service);
            }
            else
                SyncServiceSettingsDB.AddSyncService(service);
        }

        /// <summary>
        /// Removes the service row with this id. Whether dependent rows are removed as well depends
        /// on the database layer.
        /// </summary>
        public static void DeleteSyncService(int synncId)
        {
            SyncServiceSettingsDB.DeleteSyncService(synncId);
        }

        /// <summary>
        /// Reconciles the bound collection with the database in place rather than replacing it, so
        /// UI bindings keep their item instances.
        /// </summary>
        public static void SyncServicesRefreshList(ref ObservableCollection<SyncService> listSyncServices)
        {
            // Example: the bound list holds ids 1, 2 and 3, and the database holds 2, 3 and 4. The
            // first pass removes 1 and restarts, the second pass removes nothing, then 2 and 3 are
            // updated in place and 4 is appended.
            var syncServices = SyncServiceSettingsDB.GetSyncServices();

            bool isFinish = false;
            // Removing while enumerating an ObservableCollection throws, so each pass removes at
            // most one stale item, breaks, and restarts until a full pass removes nothing. The
            // cost is quadratic in stale items, which is fine for a handful of services.
            while (!isFinish)
            {
                // Each pass starts as final. Only a removal clears the flag again and forces
                // another scan from the start.
                isFinish = true;
                foreach (SyncService service in listSyncServices)
                {
                    // Rows are matched on syncServiceId alone. A changed IP or host name does not
                    // count as a new service.
                    if (!syncServices.Any(s => s.syncServiceId == service.syncServiceId))
                    {
                        listSyncServices.Remove(service);
                        isFinish = false;
                        break;
                    }
                }
            }

            //update List
            foreach (SyncService service in syncServices)
            {
                // Second phase: with stale items gone, every database row is either merged into
                // its existing instance or appended as a new one.
                if (listSyncServices.Any(s => s.syncServiceId == service.syncServiceId))
                {
                    // Single needs exactly one list entry with this id. The list keeps ids unique
                    // because it only appends an id when Any finds none.
                    SyncService currentSyncService = listSyncServices.Single(s => s.syncServiceId == service.syncServiceId);
                    // Exactly these seven properties are copied. Any other property of the bound
                    // instance keeps its old value until the item is removed and added again.
                    currentSyncService.HostName = service.HostName;
                    currentSyncService.IP = service.IP;
                    currentSyncService.Status = service.Status;
                    currentSyncService.Activity = service.Activity;
                    currentSyncService.Version = service.Version;
                    currentSyncService.SqlServer = service.SqlServer;
                    currentSyncService.DbName = service.DbName;
                }
                else
                {
                    // The instance from the database read itself is appended, so the list then
                    // holds that object and not a copy.
                    listSyncServices.Add(service);
                }
            }

        }

        /// <summary>
        /// Builds or refreshes one SyncTask row per known global setting. A row is only created
        /// when its setting exists in the database. Setting rows that exist are never removed here.
        /// </summary>
        public static void SyncServicesRefreshTasks(ref ObservableCollection<SyncTask> listSyncTasks)
        {
            // One variable is reused by every block below, so each block assigns it before use,
            // and Details is written to whichever task the current block found or created.
            SyncTask startTask;
            // A setting lookup key is built from type, context id 0 and the enum member's name as
            // a string. The database call returns a populated setting or null.
            SyncSetting setting = new SyncSetting(SyncSettingsTyp.SyncServiceGlobal, 0,
                SyncSettingsEnum.GlobalSyncServiceIsRun.ToString());
            // A missing setting returns null and that task is skipped entirely, including its
            // Details.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                // Rows for global settings are matched on both type and name, because several
                // global settings share the SyncServiceGlobal type.
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                           s.SyncSettingName == SyncSettingsEnum.GlobalSyncServiceIsRun))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                                          s.SyncSettingName == SyncSettingsEnum.GlobalSyncServiceIsRun);
                    // ToBool(false) treats an unparsable value as not running.
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    // New rows get status, type and name before being added, so bound views never
                    // see a row without a type.
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.SyncServiceGlobal;
                    startTask.SyncSettingName = SyncSettingsEnum.GlobalSyncServiceIsRun;
                    listSyncTasks.Add(startTask);
                }

                // The companion "...Manager" setting supplies the Details text. It is suffixed
                // with "..." when present, and "-" is used when it is absent.
                setting = new SyncSetting(SyncSettingsTyp.SyncServiceGlobal, 0,
                    SyncSettingsEnum.GlobalSyncServiceIsRunManager.ToString());
                setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
                // Example: a Manager setting whose value is "PC-01" gives the Details text
                // "PC-01...".
                if (setting != null)
                    startTask.Details = setting.Value + "...";
                else
                    startTask.Details = "-";
            }


            // Same pattern for sending messages: a status row from the IsRun setting, then Details
            // from the matching Manager setting.
            setting = new SyncSetting(SyncSettingsTyp.SyncServiceGlobal, 0,
                SyncSettingsEnum.GlobalSyncServiceIsRunSendMessages.ToString());
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                           s.SyncSettingName ==
                                           SyncSettingsEnum.GlobalSyncServiceIsRunSendMessages))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                                          s.SyncSettingName ==
                                                          SyncSettingsEnum.GlobalSyncServiceIsRunSendMessages);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.SyncServiceGlobal;
                    startTask.SyncSettingName = SyncSettingsEnum.GlobalSyncServiceIsRunSendMessages;
                    listSyncTasks.Add(startTask);
                }

                setting = new SyncSetting(SyncSettingsTyp.SyncServiceGlobal, 0,
                    SyncSettingsEnum.GlobalSyncServiceIsRunSendMessagesManager.ToString());
                setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
                if (setting != null)
                    startTask.Details = setting.Value + "...";
                else
                    startTask.Details = "-";
            }


            // This row has no Manager lookup, so Details is never written here, and an existing
            // row keeps whatever Details it already had.
            setting = new SyncSetting(SyncSettingsTyp.SyncServiceGlobal, 0,
                SyncSettingsEnum.GlobalSyncServiceIsRunLastenheftOut.ToString());
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                           s.SyncSettingName ==
                                           SyncSettingsEnum.GlobalSyncServiceIsRunLastenheftOut))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                                          s.SyncSettingName ==
                                                          SyncSettingsEnum.GlobalSyncServiceIsRunLastenheftOut);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.SyncServiceGlobal;
                    startTask.SyncSettingName = SyncSettingsEnum.GlobalSyncServiceIsRunLastenheftOut;
                    listSyncTasks.Add(startTask);
                }
            }

            //AnwesenheitIsRun
            setting = new SyncSetting(SyncSettingsTyp.SyncService, 0,
                SyncSettingsEnum.AnwesenheitIsRun.ToString());
            // Presence is read with the SyncService type, not SyncServiceGlobal, so this row is
            // matched on SyncService plus its own name.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                           s.SyncSettingName == SyncSettingsEnum.AnwesenheitIsRun))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                                          s.SyncSettingName == SyncSettingsEnum.AnwesenheitIsRun);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.SyncService;
                    startTask.SyncSettingName = SyncSettingsEnum.AnwesenheitIsRun;
                    listSyncTasks.Add(startTask);
                }
            }

            //Maintenance
            setting = new SyncSetting(SyncSettingsTyp.SyncServiceMaintenance, 0,
                SyncSettingsEnum.MaintenanceIsRun.ToString());
            // The maintenance rows below share SyncServiceMaintenance as their type and are told
            // apart only by name.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                           s.SyncSettingName == SyncSettingsEnum.MaintenanceIsRun))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                                          s.SyncSettingName == SyncSettingsEnum.MaintenanceIsRun);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.SyncServiceMaintenance;
                    startTask.SyncSettingName = SyncSettingsEnum.MaintenanceIsRun;
                    listSyncTasks.Add(startTask);
                }
            }

            //MaintenanceManager
            setting = new SyncSetting(SyncSettingsTyp.SyncServiceMaintenance, 0,
                SyncSettingsEnum.MaintenanceIsRunManager.ToString());
            // Unlike the global blocks, the maintenance Manager setting becomes a separate task
            // row with its own status instead of filling Details.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                           s.SyncSettingName == SyncSettingsEnum.MaintenanceIsRunManager))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                                          s.SyncSettingName ==
                                                          SyncSettingsEnum.MaintenanceIsRunManager);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.SyncServiceMaintenance;
                    startTask.SyncSettingName = SyncSettingsEnum.MaintenanceIsRunManager;
                    listSyncTasks.Add(startTask);
                }
            }

            //MaintenanceReporExcel
            setting = new SyncSetting(SyncSettingsTyp.SyncServiceMaintenance, 0,
                SyncSettingsEnum.MaintenanceIsRunReporExcel.ToString());
            // Same type and name matching as the two maintenance rows above, for the Excel report
            // setting.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                           s.SyncSettingName == SyncSettingsEnum.MaintenanceIsRunReporExcel))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp &&
                                                          s.SyncSettingName ==
                                                          SyncSettingsEnum.MaintenanceIsRunReporExcel);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.SyncServiceMaintenance;
                    startTask.SyncSettingName = SyncSettingsEnum.MaintenanceIsRunReporExcel;
                    listSyncTasks.Add(startTask);
                }
            }

            //MaintenanceIsRunSentMutterPass
            setting = new SyncSetting(SyncSettingsTyp.MaintenanceUserImport, 0,
                SyncSettingsEnum.MaintenanceIsRunSentMutterPass.ToString());
            // The lookup uses MaintenanceUserImport as its type, so the row found or created here
            // carries that type rather than SyncServiceMaintenance.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                // These three task kinds are matched by SyncSettingTyp alone. Each type may
                // therefore appear at most once in the list, or Single throws.
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    // The type and name stored on a new row mirror the lookup key, which keeps the
                    // type-only match above finding this same row on the next refresh.
                    startTask.SyncSettingTyp = SyncSettingsTyp.MaintenanceUserImport;
                    startTask.SyncSettingName = SyncSettingsEnum.MaintenanceIsRunSentMutterPass;
                    listSyncTasks.Add(startTask);
                }

                // Count is the number of jobs of the related job type, formatted into the
                // localized details template.
                startTask.Count = SyncServiceSettingsDB.GetCountJobOfTyp(SyncServiceJobs.UMBericht);
                // Count is read again on every refresh, so Details reflects the current number of
                // jobs even when the task row already existed.
                startTask.Details = String.Format(SuiteI18N.Res("SyncServiceTabUMTabReporUMBerichteDetailsTemplate"),
                    startTask.Count);

            }


            //MaintenanceIsRunSentReporLink
            setting = new SyncSetting(SyncSettingsTyp.MaintenanceZEReport, 0,
                SyncSettingsEnum.MaintenanceIsRunSentReporLink.ToString());
            // Report-link row: same type-only matching and Count-based Details as the user-import
            // row, with MaintenanceZEReport as the type.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.MaintenanceZEReport;
                    startTask.SyncSettingName = SyncSettingsEnum.MaintenanceIsRunSentReporLink;
                    listSyncTasks.Add(startTask);
                }

                // Counts jobs of the ZEBericht job type; this number feeds the Details template on
                // the next line.
                startTask.Count = SyncServiceSettingsDB.GetCountJobOfTyp(SyncServiceJobs.ZEBericht);
                startTask.Details = String.Format(SuiteI18N.Res("SyncServiceTabUMTabReporZEBerichteDetailsTemplate"),
                    startTask.Count);

            }

            //MaintenanceIsRunExpiryDate
            setting = new SyncSetting(SyncSettingsTyp.UMWarninExpiryDate, 0,
                SyncSettingsEnum.MaintenanceIsRunExpiryDate.ToString());
            // Expiry-date row, matched on the UMWarninExpiryDate type alone.
            setting = SyncServiceSettingsDB.GetSyncServiceSetting(setting);
            if (setting != null)
            {
                if (listSyncTasks.Any(s => s.SyncSettingTyp == setting.SettingsTyp))
                {
                    startTask = listSyncTasks.Single(s => s.SyncSettingTyp == setting.SettingsTyp);
                    startTask.SetStatus(setting.ToBool(false));
                }
                else
                {
                    startTask = new SyncTask();
                    startTask.SetStatus(setting.ToBool(false));
                    startTask.SyncSettingTyp = SyncSettingsTyp.UMWarninExpiryDate;
                    startTask.SyncSettingName = SyncSettingsEnum.MaintenanceIsRunExpiryDate;
                    listSyncTasks.Add(startTask);
                }

                // Counts the expiry notice jobs that InsertExpiryDateSyncJob creates, which share
                // this job type.
                startTask.Count = SyncServiceSettingsDB.GetCountJobOfTyp(SyncServiceJobs.UMWarninExpiryDatumByUserOrOuthDate);
                // The expiry-date row reuses the ZE report details template.
                startTask.Details = String.Format(SuiteI18N.Res("SyncServiceTabUMTabReporZEBerichteDetailsTemplate"),
                    startTask.Count);

            }

            // A Transport row is always present and always Aktiv, independent of any stored
            // setting.
            if (!listSyncTasks.Any(s => s.SyncSettingTyp == SyncSettingsTyp.Transport))
            {
                // The Transport row gets no name and no status call, and is only added when no row
                // of that type exists. An existing one is left as it is.
                startTask = new SyncTask();
                startTask.Activity = SyncTaskActivity.Aktiv;
                startTask.SyncSettingTyp = SyncSettingsTyp.Transport;
                listSyncTasks.Add(startTask);
            }
        }

        /// <summary>
        /// Total number of sync service log entries, read from the log store rather than the
        /// settings database.
        /// </summary>
        public static int GetCountSyncServiceLogs()
        {
            return AppLogManager.GetCountSyncServiceLogs();
        }

        /// <summary>
        /// Takes a key-only SyncSetting and returns the stored setting or null. Every GetSettingOf*
        /// helper and the task refresh build their keys this way.
        /// </summary>
        public static SyncSetting GetSyncServiceSetting(SyncSetting setting)
        {
            return SyncServiceSettingsDB.GetSyncServiceSetting(setting);
        }

        /// <summary>
        /// A null contextId is passed on as is; how the database layer treats it is decided there.
        /// </summary>
        public static SyncSettingsList GetSyncServiceSettings(SyncSettingsTyp settingsTyp, int? contextId = null)
        {
            return SyncServiceSettingsDB.GetSyncServiceSettings(settingsTyp, contextId);
        }

        /// <summary>
        /// Writes one setting. The job methods call it only after the job id is known, because the
        /// id is the setting's context.
        /// </summary>
        public static void SaveSyncServiceSetting(SyncSetting setting)
        {
            SyncServiceSettingsDB.SaveSyncServiceSetting(setting);
        }

        /// <summary>
        /// The filter flags and start time are passed unchanged to the log store.
        /// </summary>
        public static List<LogData> GetLogs(DateTimeOffset startTime, bool errorShov, bool infoShov,
            bool important)
        {
            return AppLogManager.GetLogs(startTime, errorShov, infoShov, important);
        }

        /// <summary>
        /// Returns only the log entries recorded for one job id.
        /// </summary>
        public static List<LogData> GetLogsFromJob(int jobId)
        {
            return AppLogManager.GetLogsFromJob(jobId);
        }

        #endregion

        #region Berichte

        /// <summary>
        /// The four GetSettingOf* helpers read per-job values stored under JobIntervalHasValue with
        /// the job id as context. The default is used when no row exists, and also when the
        /// conversion helper falls back.
        /// </summary>
        private static bool GetSettingOfDay(int contextId, SyncSettingsEnum daySetting, bool defaultValue)
        {
            // Example: a stored row for IsMon with value "True" yields true. No row for that job
            // id yields defaultValue, and a row is then parsed by ToBool with defaultValue as
            // fallback.
            bool setting = defaultValue;
            var settingObj = GetSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, contextId, daySetting.ToString()));

            if (settingObj != null)
            {
                setting = settingObj.ToBool(defaultValue);
            }

            return setting;
        }

        private static DateTime GetSettingOfDateTime(int contextId, SyncSettingsEnum daySetting, DateTime defaultValue)
        {
            // Same keying as GetSettingOfDay: type JobIntervalHasValue, the job id as context, and
            // the enum member name.
            DateTime setting = defaultValue;
            var settingObj = GetSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, contextId, daySetting.ToString()));

            if (settingObj != null)
            {
                // .Value assumes ToDateTime never returns null when given a non-null default.
                setting = settingObj.ToDateTime(defaultValue).Value;
            }

            return setting;
        }

        private static int? GetSettingOfInt(int contextId, SyncSettingsEnum daySetting, int? defaultValue)
        {
            // Returns int? so callers can pass a null default. UpdateSettingsOfJob always passes a
            // number and then unwraps with .Value.
            int? setting = defaultValue;
            var settingObj = GetSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, contextId, daySetting.ToString()));

            if (settingObj != null)
            {
                setting = settingObj.ToInt(defaultValue);
            }

            return setting;
        }

        private static double GetSettingOfDouble(int contextId, SyncSettingsEnum daySetting, double defaultValue)
        {
            // The double values hold the "Um" settings for each interval, such as TaglichUm and
            // WochentlichUm.
            double setting = defaultValue;
            var settingObj = GetSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, contextId, daySetting.ToString()));

            if (settingObj != null)
            {
                setting = settingObj.ToDouble(defaultValue);
            }

            return setting;
        }

        /// <summary>
        /// Reloads only the settings relevant to the job's current interval. Fields for other
        /// intervals are left untouched. Defaults: RelativeView is 0 for Sofort and Einmal, 1 for
        /// Täglich, Wöchentlich and Monatlich, and 5 for Jährlich. Jährlich defaults to 2 January
        /// of next year at 3. Einmal defaults to tomorrow at 0.
        /// </summary>
        private static void UpdateSettingsOfJob(ref SyncServiceJob job)
        {
            // The switch has no default branch, so an interval outside these six, such as
            // OUTDATEORBIRTHDAY, leaves every IntervalDaten field as loaded.
            switch (job.IntervalDaten.Interval)
            {
                case Interval.Sofort:
                    // GetSettingOfInt is given a non-null default, so .Value relies on ToInt
                    // returning that default on bad input.
                    job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 0).Value;
                    break;
                case Interval.Einmal:
                    // Default: DateTime.Now.Date.AddDays(1), which is midnight at the start of the
                    // next local day.
                    job.IntervalDaten.SettingEinmalTag = GetSettingOfDateTime(job.SyncJobId, SyncSettingsEnum.Einmalmaltag, DateTime.Now.Date.AddDays(1));
                    job.IntervalDaten.SettingEinmalUm = GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.EinmalUm, 0);
                    job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 0).Value;
                    break;
                case Interval.Täglich:
                    // Only the daily time and RelativeView are read for Täglich. Weekday flags and
                    // monthly values on the object stay as they were.
                    job.IntervalDaten.SettingTaglichUm = GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.TaglichUm, 0);
                    job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 1).Value;
                    break;
                case Interval.Wöchentlich:
                    // Each weekday is a separate setting row. A job with none stored gets all
                    // seven flags false.
                    job.IntervalDaten.SettingIsMontag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsMon, false);
                    job.IntervalDaten.SettingIsDienstag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsTue, false);
                    job.IntervalDaten.SettingIsMitwoch = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsWed, false);
                    job.IntervalDaten.SettingIsDonnerstag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsThu, false);
                    job.IntervalDaten.SettingIsFreitag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsFri, false);
                    job.IntervalDaten.SettingIsSamstag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsSat, false);
                    job.IntervalDaten.SettingIsSonntag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsSun, false);
                    job.IntervalDaten.SettingWochentlichUm =
                        GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.WochentlichUm, 0);
                    job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 1).Value;
                    break;
                case Interval.Monatlich:
                    // TagVonMonat falls back to 1 when no row exists.
                    job.IntervalDaten.SettingTagVonMonat =
                        GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.TagVonMonat, 1).Value;
                    job.IntervalDaten.SettingMonatlichUm =
                        GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.MonatlichUm, 0);
                    job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 1).Value;
                    break;
                case Interval.Jährlich:
                    // Example: in year Y the default is 2 January of Y+1. The day comes from
                    // JahrlichTag and the value on the next line from JahrlichUm.
                    job.IntervalDaten.SettingJahrlichTag = GetSettingOfDateTime(job.SyncJobId,
                        SyncSettingsEnum.JahrlichTag, new DateTime(DateTime.Now.Year + 1, 1, 2));
                    job.IntervalDaten.SettingJahrlichUm = GetSettingOfDouble(job.SyncJobId,
                        SyncSettingsEnum.JahrlichUm, 3);
                    // The stored int is cast to BerichtRelativeView without a range check, so any
                    // stored number is accepted as it stands.
                    job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 5).Value;
                    break;
            }
        }

        /// <summary>
        /// Unlisted intervals (for example OUTDATEORBIRTHDAY) yield an empty name.
        /// </summary>
        private static string GetIntervalName(Interval interval)
        {
            // Starts as an empty string, which the default branch returns unchanged.
            string name = "";
            switch (interval)
            {
                case Interval.Sofort:
                    // Each case resolves a resource key through SuiteI18N.Res in the current UI
                    // language; no language parameter is passed here.
                    name = SuiteI18N.Res("IntervalPickerRadioSofort");
                    break;
                case Interval.Einmal:
                    name = SuiteI18N.Res("IntervalPickerRadioEinmal");
                    break;
                case Interval.Täglich:
                    name = SuiteI18N.Res("IntervalPickerRadioTaglich");
                    break;
                case Interval.Wöchentlich:
                    name = SuiteI18N.Res("IntervalPickerRadioWochentlich");
                    break;
                case Interval.Monatlich:
                    name = SuiteI18N.Res("IntervalPickerRadioMonatlich");
                    break;
                case Interval.Jährlich:
                    name = SuiteI18N.Res("IntervalPickerRadioJahrliche");
                    break;
                default:
                    break;
            }

            return name;
        }

        /// <summary>
        /// Returns every job with the given status, without loading interval settings or attached
        /// objects.
        /// </summary>
        public static List<SyncServiceJob> GetJobOfStatus_All(JobStatus status)
        {
            return SyncServiceSettingsDB.GetJobOfStatus_All(status);
        }

        /// <summary>
        /// Each loaded job is passed to Facade.UpdateSyncJob before it is returned, so this read
        /// has a write-side effect for every job of the type.
        /// </summary>
        public static List<SyncServiceJob> GetJobOfTyp_All(SyncServiceJobs syncServiceJob)
        {
            // These jobs come without interval settings or objects; they are not run through
            // UpdateSettingsOfJob.
            var listBerichte = SyncServiceSettingsDB.GetJobOfTyp_All(syncServiceJob);

            foreach (var job in listBerichte)
            {
                // Each job is passed to the Facade one by one in list order. An exception here
                // ends the loop and the list is not returned.
                Facade.Instance.UpdateSyncJob(job);
            }

            return listBerichte;
        }

        /// <summary>
        /// Refreshes the bound report list in place. This is a no-op unless the logged user has id
        /// 0 or holds ReportsRead.
        /// </summary>
        public static void BerichteRefreshList(SyncServiceJobs syncServiceJob, string detailsTemplate, ref ObservableCollection<SyncServiceJob> berichteList)
        {
            // User id 0 passes without a rights check. Any other logged user needs ReportsRead, or
            // the bound list is left unchanged.
            if (!(MitarbeiterService.GetLoggedUser().ID == 0 || MitarbeiterService.GetLoggedUser().HasAuthorisation(UM4Right.ReportsRead.Description())))
            {
                return;
            }
            // Like GetJobOfTyp_All, but without the Facade update step.
            var listBerichte = SyncServiceSettingsDB.GetJobOfTyp_All(syncServiceJob);

            bool isFinish = false;
            // One removal per pass, then restart, because the collection cannot change during
            // foreach.
            while (!isFinish)
            {
                isFinish = true;
                // Matching is by SyncJobId, so a job whose fields changed is not removed, only
                // updated below.
                foreach (SyncServiceJob job in berichteList)
                {
                    if (!listBerichte.Any(s => s.SyncJobId == job.SyncJobId))
                    {
                        berichteList.Remove(job);
                        isFinish = false;
                        break;
                    }
                }
            }

            //update List
            SyncServiceJob currentJob;
            foreach (SyncServiceJob job in listBerichte)
            {
                // An existing bound job is updated in place; the else branch builds and appends
                // new jobs.
                if (berichteList.Any(s => s.SyncJobId == job.SyncJobId))
                {
                    // Single relies on SyncJobId being unique in the bound list, which holds
                    // because jobs are appended only when Any finds no match.
                    currentJob = berichteList.Single(s => s.SyncJobId == job.SyncJobId);
                    currentJob.Name = job.Name;
                    // The interval name is recomputed only when the interval changed, so the
                    // localized name is not reloaded every refresh.
                    if (currentJob.IntervalDaten.Interval != job.IntervalDaten.Interval)
                    {
                        currentJob.IntervalDaten.Interval = job.IntervalDaten.Interval;
                        currentJob.IntervalDaten.IntervalName = GetIntervalName(currentJob.IntervalDaten.Interval);
                    }
                    // These scalar fields are overwritten on every refresh, whether or not they
                    // changed.
                    currentJob.NextTermin = job.NextTermin;
                    currentJob.ContextTyp = job.ContextTyp;
                    currentJob.Status = job.Status;
                    currentJob.LastTerminIsOK = job.LastTerminIsOK;
                    currentJob.LastTermin = job.LastTermin;
                    // Modifier details update only when GeandertAm differs, and the full name is
                    // re-read only when the modifier id changed. The second assignment overwrites
                    // the first with the resolved full name.
                    if (currentJob.GeandertAm != job.GeandertAm)
                    {
                        currentJob.GeandertAm = job.GeandertAm;
                        if (job.GeanderterId != null)
                        {
                            if (currentJob.GeanderterId != job.GeanderterId)
                            {
                                currentJob.GeanderterId = job.GeanderterId;
                                currentJob.Geanderter = job.Geanderter;
                                currentJob.Geanderter = MitarbeiterService.GetMitarbeiter(currentJob.GeanderterId.Value, false, false, false).FullName;
                            }
                        }
                    }
                    // Interval settings are reloaded for every existing job on every refresh, so
                    // stored changes appear even when no job field changed.
                    UpdateSettingsOfJob(ref currentJob);
                }
                else
                {
                    // New jobs are added only when GlobalCache has a mitarbeiter loaded. Otherwise
                    // they are skipped until a later refresh.
                    if (GlobalCache.Instance.mitarbeiter != null)
                    {
                        // The owner's AbsUser is resolved only for new jobs. Existing jobs keep
                        // the User they were first loaded with.
                        job.User = MitarbeiterService.GetMitarbeiter(job.UserId, false, false, false).AbsUser;
                        // Same defaults as UpdateSettingsOfJob, applied to the new job before it
                        // is added to the bound list.
                        switch (job.IntervalDaten.Interval)
                        {
                            case Interval.Sofort:
                                job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 0).Value;
                                break;
                            case Interval.Einmal:
                                job.IntervalDaten.SettingEinmalTag = GetSettingOfDateTime(job.SyncJobId, SyncSettingsEnum.Einmalmaltag, DateTime.Now.Date.AddDays(1));
                                job.IntervalDaten.SettingEinmalUm = GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.EinmalUm, 0);
                                job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 0).Value;
                                break;
                            case Interval.Täglich:
                                job.IntervalDaten.SettingTaglichUm = GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.TaglichUm, 0);
                                job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 1).Value;
                                break;
                            case Interval.Wöchentlich:
                                job.IntervalDaten.SettingIsMontag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsMon, false);
                                job.IntervalDaten.SettingIsDienstag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsTue, false);
                                job.IntervalDaten.SettingIsMitwoch = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsWed, false);
                                job.IntervalDaten.SettingIsDonnerstag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsThu, false);
                                job.IntervalDaten.SettingIsFreitag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsFri, false);
                                job.IntervalDaten.SettingIsSamstag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsSat, false);
                                job.IntervalDaten.SettingIsSonntag = GetSettingOfDay(job.SyncJobId, SyncSettingsEnum.IsSun, false);
                                job.IntervalDaten.SettingWochentlichUm =
                                    GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.WochentlichUm, 0);
                                job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 1).Value;
                                break;
                            case Interval.Monatlich:
                                job.IntervalDaten.SettingTagVonMonat =
                                    GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.TagVonMonat, 1).Value;
                                job.IntervalDaten.SettingMonatlichUm =
                                    GetSettingOfDouble(job.SyncJobId, SyncSettingsEnum.MonatlichUm, 0);
                                job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 1).Value;
                                break;
                            case Interval.Jährlich:
                                job.IntervalDaten.SettingJahrlichTag = GetSettingOfDateTime(job.SyncJobId,
                                    SyncSettingsEnum.JahrlichTag, new DateTime(DateTime.Now.Year + 1, 1, 2));
                                job.IntervalDaten.SettingJahrlichUm = GetSettingOfDouble(job.SyncJobId,
                                    SyncSettingsEnum.JahrlichUm, 3);
                                job.IntervalDaten.RelativeView = (BerichtRelativeView)GetSettingOfInt(job.SyncJobId, SyncSettingsEnum.RelativeView, 5).Value;
                                break;
                            default:
                                break;
                        }

                        // The caller's template string is attached to new jobs only; existing jobs
                        // keep the template they were added with.
                        job.DetailsTemplete = detailsTemplate;
                        // A new job gets its localized interval name here. Existing ones get one
                        // only when their interval changes.
                        job.IntervalDaten.IntervalName = GetIntervalName(job.IntervalDaten.Interval);
                        // Attached objects are loaded once when the job is added and are not
                        // refreshed for existing jobs.
                        job.HasObjectsList = SyncServiceSettingsDB.GetJobHasObjects(job.SyncJobId);
                        // ErstellerId.Value throws if a stored job has no creator.
                        job.Ersteller = MitarbeiterService.GetMitarbeiter(job.ErstellerId.Value, false, false, false)
                            .FullName;
                        if (job.GeanderterId != null)
                        {
                            job.Geanderter =
                                MitarbeiterService
                                    .GetMitarbeiter(job.GeanderterId.Value, false, false, false).FullName;
                        }
                        // The job is added only after all its fields are filled, so a bound view
                        // does not receive a half-built item.
                        berichteList.Add(job);
                    }
                }
            }
        }

        /// <summary>
        /// Saves with the logged user's id as actor and returns the job id SyncManager reports.
        /// Callers below that need the id, such as the template save, call AddUpdateJob directly
        /// instead.
        /// </summary>
        public static int UpdateSyncJob(SyncServiceJob syncJob)
        {
            return SyncManager.AddUpdateJob(syncJob, MitarbeiterService.GetLoggedUser().ID);
        }

        /// <summary>
        /// The Sofort helpers enqueue a job to run at once. NextTermin is set one hour before the
        /// computed time, so the job is already due when the service polls. Each call adds a new
        /// job; there is no id, so nothing is reused.
        /// </summary>
        public static void AddReminder_Sofort()
        {
            // SyncJobId is left at its default, so this is saved as a new job.
            var syncJob = new SyncServiceJob();
            syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
            syncJob.Name = "Sofort Reminder ";
            syncJob.JobTyp = SyncServiceJobs.SMSErinnern;
            syncJob.IntervalDaten = new IntervalObject();
            syncJob.IntervalDaten.Interval = Interval.Sofort;
            syncJob.ContextTyp = (int)BerichtzeitraumTyp.Zeitraum_Vom_Bis;
            // For Sofort the next date comes from IntervalObject.GetNexttermin; a null result is
            // kept as null.
            syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
            if (null != syncJob.NextTermin)
                syncJob.NextTermin = syncJob.NextTermin.Value.AddHours(-1f);
            // Stop_ReadyToSend marks the job as waiting for its NextTermin.
            syncJob.Status = JobStatus.Stop_ReadyToSend;

            UpdateSyncJob(syncJob);
        }

        public static void AddSendMessagesJob_Sofort()
        {
            var syncJob = new SyncServiceJob();
            syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
            syncJob.Name = "SendMessages";
            syncJob.JobTyp = SyncServiceJobs.SendMessages;
            syncJob.IntervalDaten = new IntervalObject();
            syncJob.IntervalDaten.Interval = Interval.Sofort;
            syncJob.ContextTyp = (int)BerichtzeitraumTyp.Zeitraum_Vom_Bis;
            syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
            if (null != syncJob.NextTermin)
                syncJob.NextTermin = syncJob.NextTermin.Value.AddHours(-1f);
            syncJob.Status = JobStatus.Stop_ReadyToSend;

            UpdateSyncJob(syncJob);
        }

        public static void AddKernArbeitsZeit_Sofort()
        {
            var syncJob = new SyncServiceJob();
            syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
            // This job is stored with an empty name.
            syncJob.Name = "";
            syncJob.JobTyp = SyncServiceJobs.JedeMitabeiterArbeitsZeitBerechnung;
            syncJob.IntervalDaten = new IntervalObject();
            syncJob.IntervalDaten.Interval = Interval.Sofort;
            syncJob.ContextTyp = (int)BerichtzeitraumTyp.Zeitraum_Vom_Bis;
            syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
            if (null != syncJob.NextTermin)
                syncJob.NextTermin = syncJob.NextTermin.Value.AddHours(-1f);
            syncJob.Status = JobStatus.Stop_ReadyToSend;

            UpdateSyncJob(syncJob);
        }

        /// <summary>
        /// Keeps exactly one SendMessages job. The first existing job's id is reused and any
        /// further duplicates are deleted, then the job is saved as an update of that id, or as an
        /// insert when the id is 0. Any exception is swallowed and reported as false.
        /// </summary>
        public static bool AddSendMessagesJob()
        {
            try
            {
                // This goes through this class's GetJobOfTyp_All, so each existing SendMessages
                // job is first passed to Facade.UpdateSyncJob.
                var existSyncJobList = GetJobOfTyp_All(SyncServiceJobs.SendMessages);
                int syncJobId = 0;
                // Example: existing ids 5, 8 and 9 keep 5, and 8 and 9 are deleted. count only
                // marks whether the first entry has been seen.
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            // Duplicates are deleted together with their SyncServiceGlobal
                            // settings and all attached objects.
                            DeleteSyncServiceJob(SyncSettingsTyp.SyncServiceGlobal, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                // With no existing job, syncJobId stays 0 and the save creates a new job.
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                syncJob.Name = "SendMessages";
                syncJob.JobTyp = SyncServiceJobs.SendMessages;
                syncJob.IntervalDaten = new IntervalObject();
                syncJob.IntervalDaten.Interval = Interval.Sofort;
                // ContextTyp is not set here, so it keeps the default of a new SyncServiceJob,
                // unlike in AddSendMessagesJob_Sofort.
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                if (null != syncJob.NextTermin)
                    syncJob.NextTermin = syncJob.NextTermin.Value.AddHours(-1f);
                syncJob.Status = JobStatus.Stop_ReadyToSend;

                UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public static void AddOutOfOfficeDayJob_Sofort()
        {
            var syncJob = new SyncServiceJob();
            syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
            syncJob.Name = "OutOfOfficeProTage";
            syncJob.JobTyp = SyncServiceJobs.OutOfOfficeDay;
            syncJob.IntervalDaten = new IntervalObject();
            syncJob.IntervalDaten.Interval = Interval.Sofort;

            // ContextTyp 3 separates this immediate run from the daily job, which
            // AddOutOfOfficeDayJob keeps by filtering on ContextTyp 1.
            syncJob.ContextTyp = 3;
            syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
            syncJob.Status = JobStatus.Stop_ReadyToSend;

            // Saved through the Facade, not UpdateSyncJob, and NextTermin is not shifted back, so
            // the job falls due at the computed time.
            Facade.Instance.UpdateSyncJob(syncJob);
        }

        public static bool AddOutOfOfficeDayJob()
        {
            try
            {
                // Reads through the Facade instead of this class's GetJobOfTyp_All, so the
                // update-on-read step is not applied.
                var existSyncJobList = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.OutOfOfficeDay);
                // Only jobs with ContextTyp 1 take part in the dedupe. Other OutOfOfficeDay jobs,
                // such as the immediate ones, are left alone.
                existSyncJobList = existSyncJobList.FindAll(j => j.ContextTyp == 1);
                int syncJobId = 0;
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            // Duplicate daily jobs are deleted together with their
                            // SyncServiceMaintenance settings and all attached objects.
                            Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.SyncServiceMaintenance, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                syncJob.Name = "OutOfOfficeProTage";
                syncJob.JobTyp = SyncServiceJobs.OutOfOfficeDay;
                syncJob.IntervalDaten = new IntervalObject();
                syncJob.IntervalDaten.Interval = Interval.Täglich;
                // A daily run at hour 3. Shifting NextTermin back by one day makes the first run
                // fall due immediately, after which the interval takes over.
                syncJob.IntervalDaten.SettingTaglichUm = 3;
                syncJob.ContextTyp = (int)BerichtzeitraumTyp.Zeitraum_Vom_Bis;
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                if (null != syncJob.NextTermin)
                    syncJob.NextTermin = syncJob.NextTermin.Value.AddDays(-1);
                syncJob.Status = JobStatus.Stop_ReadyToSend;

                Facade.Instance.UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        /// <summary>
        /// lang defaults to "de-DE" and is stored on the job.
        /// </summary>
        public static void AddEWSSofortJob_Sofort(string lang = "de-DE")
        {
            var syncJob = new SyncServiceJob();
            syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
            syncJob.Name = "EWSJob";
            syncJob.JobTyp = SyncServiceJobs.EWSSyncronization;
            syncJob.IntervalDaten = new IntervalObject();
            syncJob.IntervalDaten.Interval = Interval.Sofort;
            syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
            syncJob.ContextTyp = (int)BerichtzeitraumTyp.Zeitraum_Vom_Bis;
            // Lang is saved with the job; ContextTyp is set here but not in AddEWSSofortJob.
            syncJob.Lang = lang;
            if (null != syncJob.NextTermin)
                syncJob.NextTermin = syncJob.NextTermin.Value.AddHours(-1f);
            syncJob.Status = JobStatus.Stop_ReadyToSend;

            UpdateSyncJob(syncJob);
        }

        public static bool AddEWSSofortJob(string lang = "de-DE")
        {
            try
            {
                // Uses this class's GetJobOfTyp_All, so existing EWS jobs go through
                // Facade.UpdateSyncJob before deduplication.
                var existSyncJobList = GetJobOfTyp_All(SyncServiceJobs.EWSSyncronization);
                int syncJobId = 0;
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            // Duplicate EWS jobs are deleted together with their
                            // SyncServiceMaintenance settings.
                            DeleteSyncServiceJob(SyncSettingsTyp.SyncServiceMaintenance, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                syncJob.Name = "EWSJob";
                syncJob.JobTyp = SyncServiceJobs.EWSSyncronization;
                syncJob.IntervalDaten = new IntervalObject();
                syncJob.IntervalDaten.Interval = Interval.Sofort;
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                syncJob.Lang = lang;
                if (null != syncJob.NextTermin)
                    syncJob.NextTermin = syncJob.NextTermin.Value.AddHours(-1f);
                syncJob.Status = JobStatus.Stop_ReadyToSend;

                UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public static bool AddMaintenanceJob()
        {
            try
            {
                // Maintenance jobs are read through the Facade and deduplicated as in the other
                // Add methods.
                var existSyncJobList = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.Maintenance);
                int syncJobId = 0;
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            // Duplicate maintenance jobs are deleted with their Aggregation
                            // settings.
                            Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.Aggregation, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                // The stored name is the literal "Maintance".
                syncJob.Name = "Maintance";
                syncJob.JobTyp = SyncServiceJobs.Maintenance;
                syncJob.IntervalDaten = new IntervalObject();
                syncJob.IntervalDaten.Interval = Interval.Täglich;
                syncJob.IntervalDaten.SettingTaglichUm = 3;
                // ContextTyp 0 is stored for the maintenance job.
                syncJob.ContextTyp = 0;
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                if (null != syncJob.NextTermin)
                    syncJob.NextTermin = syncJob.NextTermin.Value.AddDays(-1f);
                syncJob.Status = JobStatus.Stop_ReadyToSend;

                Facade.Instance.UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public static bool AddReminderJob()
        {
            try
            {
                var existSyncJobList = Facade.Instance.GetJobOfTyp_All(SyncServiceJobs.SMSErinnern);
                int syncJobId = 0;
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            // Duplicate reminder jobs are deleted with their SyncService settings.
                            Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.SyncService, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                syncJob.Name = "Reminder";
                syncJob.JobTyp = SyncServiceJobs.SMSErinnern;
                syncJob.IntervalDaten = new IntervalObject();
                syncJob.IntervalDaten.Interval = Interval.Täglich;
                syncJob.IntervalDaten.SettingTaglichUm = 3;
                syncJob.ContextTyp = 0;
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                if (null != syncJob.NextTermin)
                    syncJob.NextTermin = syncJob.NextTermin.Value.AddDays(-1f);
                syncJob.Status = JobStatus.Stop_ReadyToSend;

                Facade.Instance.UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public static bool AddFingerJob()
        {
            try
            {
                // All FingerPeriod jobs are loaded here, including those of the other two finger
                // job kinds, before the filter narrows them.
                var existSyncJobList = GetJobOfTyp_All(SyncServiceJobs.FingerPeriod);
                // FingerJob is shared by three jobs: SendUsers, DeleteRecords and Reboot. Each Add
                // method filters by its own ContextTyp before deduplicating, so the jobs never
                // replace one another.
                existSyncJobList = existSyncJobList.FindAll(j => j.ContextTyp == FingerSyncJobKontextTyp.SendUsers);
                int syncJobId = 0;
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            // Duplicates lose their FingerJob settings and attached objects with
                            // them.
                            DeleteSyncServiceJob(SyncSettingsTyp.FingerJob, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                syncJob.Name = "FingerJob";
                syncJob.JobTyp = SyncServiceJobs.FingerPeriod;
                syncJob.IntervalDaten = new IntervalObject();
                // SendUsers runs once at once, shifted one hour back, rather than on a daily
                // schedule.
                syncJob.IntervalDaten.Interval = Interval.Sofort;
                syncJob.ContextTyp = FingerSyncJobKontextTyp.SendUsers;
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                if (null != syncJob.NextTermin)
                    syncJob.NextTermin = syncJob.NextTermin.Value.AddHours(-1f);
                syncJob.Status = JobStatus.Stop_ReadyToSend;

                UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public static bool AddFingerDeleteRecordsJob()
        {
            try
            {
                // Same load as AddFingerJob; the next line keeps only DeleteRecords jobs.
                var existSyncJobList = GetJobOfTyp_All(SyncServiceJobs.FingerPeriod);
                existSyncJobList = existSyncJobList.FindAll(j => j.ContextTyp == FingerSyncJobKontextTyp.DeleteRecords);
                int syncJobId = 0;
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            DeleteSyncServiceJob(SyncSettingsTyp.FingerJob, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                syncJob.Name = "FingerDeleteRecordJob";
                syncJob.JobTyp = SyncServiceJobs.FingerPeriod;
                syncJob.IntervalDaten = new IntervalObject();
                // Daily at value 3 of SettingTaglichUm.
                syncJob.IntervalDaten.Interval = Interval.Täglich;
                syncJob.IntervalDaten.SettingTaglichUm = 3;
                syncJob.ContextTyp = FingerSyncJobKontextTyp.DeleteRecords;
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                // Unlike the SendUsers job, no back-shift is applied, so the first delete run
                // waits for the next scheduled 3 o'clock.
                syncJob.Status = JobStatus.Stop_ReadyToSend;


                UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        public static bool AddFingerRebootJob()
        {
            try
            {
                var existSyncJobList = GetJobOfTyp_All(SyncServiceJobs.FingerPeriod);
                // Only Reboot jobs are deduplicated here.
                existSyncJobList = existSyncJobList.FindAll(j => j.ContextTyp == FingerSyncJobKontextTyp.Reboot);
                int syncJobId = 0;
                if (existSyncJobList.Count > 1)
                {
                    int count = 0;
                    foreach (var existSyncJob in existSyncJobList)
                    {
                        if (count == 0)
                        {
                            syncJobId = existSyncJob.SyncJobId;
                            count = 1;
                        }
                        else
                        {
                            DeleteSyncServiceJob(SyncSettingsTyp.FingerJob, existSyncJob.SyncJobId);
                            count++;
                        }
                    }
                }
                else if (existSyncJobList.Count == 1)
                {
                    syncJobId = existSyncJobList[0].SyncJobId;
                }

                var syncJob = new SyncServiceJob();
                syncJob.SyncJobId = syncJobId;
                syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
                syncJob.Name = "FingerRebootJob";
                syncJob.JobTyp = SyncServiceJobs.FingerPeriod;
                syncJob.IntervalDaten = new IntervalObject();
                syncJob.IntervalDaten.Interval = Interval.Täglich;
                // Reboot is scheduled at hour 4, one hour after the delete run.
                syncJob.IntervalDaten.SettingTaglichUm = 4;
                syncJob.ContextTyp = FingerSyncJobKontextTyp.Reboot;
                syncJob.NextTermin = syncJob.IntervalDaten.GetNexttermin();
                syncJob.Status = JobStatus.Stop_ReadyToSend;


                UpdateSyncJob(syncJob);
                return true;
            }
            catch
            {
                // ignored
            }

            return false;
        }
        #endregion

        #region Verfallsdatum

        /// <summary>
        /// Creates one expiry notice job for a property. The job is ready to send only when the
        /// expiry date lies after today; a date today or earlier is stored as already sent. Returns
        /// 0 when the insert fails, and in that case no recipient setting is written.
        /// </summary>
        public static int InsertExpiryDateSyncJob(ulong userID, EvroLor.Utils.Property.Property property, string lang)
        {
            // A new object with no SyncJobId, so AddUpdateJob inserts it.
            SyncServiceJob syncJob = new SyncServiceJob();
            syncJob.UserId = userID;
            syncJob.Name = SyncServiceJobs.UMWarninExpiryDatumByUserOrOuthDate.ToString();
            syncJob.JobTyp = SyncServiceJobs.UMWarninExpiryDatumByUserOrOuthDate;
            syncJob.IntervalDaten = new IntervalObject();
            // With this interval GetIntervalName returns "" and UpdateSettingsOfJob loads nothing,
            // so the schedule comes only from NextTermin.
            syncJob.IntervalDaten.Interval = Interval.OUTDATEORBIRTHDAY;

            syncJob.ContextTyp = (int)AnforderungContextTyp.UM_UserOrOuthDate;
            // The next date is the property's expiry date itself, not a value computed from an
            // interval.
            syncJob.NextTermin = property.ExpiryDate;
            syncJob.Lang = lang;
            syncJob.EmailTemplateId = property.MailTemplateID;
            // The nullable DateTimeOffset is compared with the start of today in local time; a
            // null NextTermin compares false and gives Stop_Sended_OK. An expiry value with a time
            // later today counts as after today.
            if (syncJob.NextTermin > DateTimeOffset.Now.Date)
                syncJob.Status = JobStatus.Stop_ReadyToSend;
            else
                syncJob.Status = JobStatus.Stop_Sended_OK;
            // IstNurEinaml is set false explicitly for these jobs.
            syncJob.IstNurEinaml = false;

            // The logged user's id is the actor, while userID set above is the job's owner.
            int syncJobId = SyncManager.AddUpdateJob(syncJob, MitarbeiterService.GetLoggedUser().ID);
            if (syncJobId == 0) return 0;
            syncJob.SyncJobId = syncJobId;

            // The recipient is stored as its decimal string.
            int recipient = property.Recipient;
            // The recipient is stored as a job setting keyed by the new job id, so the insert must
            // succeed first.
            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.UMWarninExpiryDate, syncJob.SyncJobId, SyncSettingsEnum.ByExpiryDateRecipient.ToString(), recipient.ToString()));

            return syncJobId;
        }

        /// <summary>
        /// Re-plans an existing expiry job. The old NextTermin becomes LastTermin. With mailing
        /// off, or with no future expiry date, the job is cleared and marked sent. Exceptions are
        /// logged and reported as false.
        /// </summary>
        public static bool UpdateExpiryDateSyncJob(EvroLor.Utils.Property.Property property, string lang = "de-DE")
        {
            try
            {
                // syncJobID.Value throws when the property has no job. That is caught below and
                // returns false.
                SyncServiceJob syncJob = GetSyncServiceJob(property.syncJobID.Value);
                // LastTermin takes the previous NextTermin before any branch changes it.
                syncJob.LastTermin = syncJob.NextTermin;
                syncJob.Lang = lang;

                if (property.HasMailingActive)
                {
                    // Example: an expiry date tomorrow is kept, and an expiry date yesterday or a
                    // missing one gives null, which the next line turns into Stop_Sended_OK.
                    syncJob.NextTermin = (property.ExpiryDate.HasValue && property.ExpiryDate.Value > DateTimeOffset.Now.Date) ? property.ExpiryDate : null;
                    syncJob.EmailTemplateId = property.MailTemplateID;
                    syncJob.Status = (syncJob.NextTermin.HasValue && syncJob.NextTermin.Value > DateTimeOffset.Now.Date) ? JobStatus.Stop_ReadyToSend : JobStatus.Stop_Sended_OK;
                }
                else
                {
                    syncJob.NextTermin = null;
                    syncJob.EmailTemplateId = 0;
                    syncJob.Status = JobStatus.Stop_Sended_OK;
                }

                // The recipient setting is rewritten whether or not mailing is active.
                int recipient = property.Recipient;
                SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.UMWarninExpiryDate, syncJob.SyncJobId, SyncSettingsEnum.ByExpiryDateRecipient.ToString(), recipient.ToString()));

                // The recipient setting is saved before this job update, so if the update throws
                // the new recipient stays stored while the method returns false. The returned id
                // is ignored.
                SyncManager.AddUpdateJob(syncJob, MitarbeiterService.GetLoggedUser().ID);
                return true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.clrClient);
                return false;
            }

        }

        /// <summary>
        /// Called after a send to advance the job. NextTermin moves forward by the property's
        /// frequency when mailing is active and NumFrequency &gt; 0; otherwise it is cleared. A
        /// next date that is not after today marks the job as done.
        /// </summary>
        public static bool GetNextTerminForSyncJob(EvroLor.Utils.Property.Property property, bool updateStatus, SyncServiceJob job)
        {
            try
            {
                // LastTermin records when this advance ran, not when the job was due.
                job.LastTermin = DateTimeOffset.Now;
                job.LastTerminIsOK = updateStatus;
                if (property.HasMailingActive && property.NumFrequency > 0)
                {
                    // The step starts from the job's current NextTermin, not from now. Example:
                    // NextTermin on day D with Week and 2 becomes D plus 14 days; if that is still
                    // not after today, the job is marked done rather than advanced again.
                    job.NextTermin = CalculateNextTermin(job.NextTermin, property.FrequencyType, property.NumFrequency);
                    job.EmailTemplateId = property.MailTemplateID;
                }
                else
                {
                    job.NextTermin = null;
                    job.EmailTemplateId = 0;
                }

                // Only a NextTermin after the start of today keeps the job ready to send.
                job.Status = (job.NextTermin.HasValue && job.NextTermin.Value > DateTimeOffset.Now.Date) ? JobStatus.Stop_ReadyToSend : JobStatus.Stop_Sended_OK;
                // UpdateJob is used instead of AddUpdateJob, so the job is expected to exist
                // already.
                SyncManager.UpdateJob(job);
                return true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, LogAppModul.clrClient);
                return false;
            }
        }

        /// <summary>
        /// Adds numFrequency units to the current date. Null stays null, and unknown frequency
        /// types return the date unchanged. Example: 31 Jan plus 1 Month gives 28 or 29 Feb because
        /// AddMonths clamps. 2 Weeks adds 14 days.
        /// </summary>
        private static DateTimeOffset? CalculateNextTermin(DateTimeOffset? currentTermin, int frequencyType, int numFrequency)
        {
            // A job with no current date has nothing to advance from and stays without one.
            if (!currentTermin.HasValue)
                return null;

            // The int is cast to PropertyFrequencyType without a range check; unmatched values
            // reach the default branch.
            switch ((PropertyFrequencyType)frequencyType)
            {
                case PropertyFrequencyType.Day:
                    return currentTermin.Value.AddDays(numFrequency);
                case PropertyFrequencyType.Week:
                    return currentTermin.Value.AddDays(numFrequency * 7);
                case PropertyFrequencyType.Month:
                    return currentTermin.Value.AddMonths(numFrequency);
                case PropertyFrequencyType.Year:
                    return currentTermin.Value.AddYears(numFrequency);
                default:
                    return currentTermin;
            }
        }

        /// <summary>
        /// Saves a report template as a job and then writes its interval and report parameters as
        /// settings. Passing syncJobId updates that job. Returns 0, having written no settings,
        /// when saving fails.
        /// </summary>
        public static int AddTemplateOfReportInSql(SyncServiceJobs syncServiceJob, BerichteFileTyp format, StringHashMap berichtParameter, StringHashMap I18N, IntervalObject interval, int emailTemplateId, int? syncJobId, string lang)
        {
            // Both values are read by cast, so a parameter map without BerichtTyp or CustomTitle,
            // or with another type under those keys, throws before anything is saved.
            var berichtTyp = (BerichtTyp)berichtParameter.Value(BerichtParameter.BerichtTyp);
            var customTitle = (string)berichtParameter.Value(BerichtParameter.CustomTitle);

            var syncJob = new SyncServiceJob();
            // With no id the job is inserted; with an id, that job is overwritten.
            if (syncJobId != null) syncJob.SyncJobId = syncJobId.Value;
            syncJob.UserId = MitarbeiterService.GetLoggedUser().ID;
            syncJob.Name = customTitle;
            syncJob.JobTyp = syncServiceJob;
            syncJob.IntervalDaten = interval;

            syncJob.ContextTyp = (int)berichtTyp;
            // The next date comes from the interval the caller passed, before any of its settings
            // are written below.
            syncJob.NextTermin = interval.GetNexttermin();
            syncJob.FileTyp = format;
            syncJob.Lang = lang;
            syncJob.EmailTemplateId = emailTemplateId;
            // A null next date, for instance an Einmal date in the past, stores the job as already
            // sent so it never runs.
            if (syncJob.NextTermin != null)
                syncJob.Status = JobStatus.Stop_ReadyToSend;
            else
                syncJob.Status = JobStatus.Stop_Sended_OK;

            // The job row is saved first because every setting and object written below is keyed
            // by its id.
            int syncJobId2 = SyncManager.AddUpdateJob(syncJob, MitarbeiterService.GetLoggedUser().ID);
            if (syncJobId2 == 0) return 0;
            syncJob.SyncJobId = syncJobId2;

            // For an existing job all attached objects are cleared before being re-added, so
            // removed users or units do not linger.
            if (syncJobId != null)
            {
                // Objects are cleared only for an existing job. A new job has none yet.
                SyncServiceSettingsDB.DeletObjectsFromJob(syncJob.SyncJobId);
            }

            // Sofort and any interval not listed write no interval settings. RelativeView and the
            // report parameters are still written below.
            switch (interval.Interval)
            {
                case Interval.Einmal:
                    // Dates are stored as eight digits, year then month then day, which ToDateTime
                    // in GetSettingOfDateTime reads back.
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.Einmalmaltag.ToString(), interval.SettingEinmalTag.ToString("yyyyMMdd")));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.EinmalUm.ToString(), interval.SettingEinmalUm.ToString()));
                    break;
                case Interval.Täglich:
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.TaglichUm.ToString(), interval.SettingTaglichUm.ToString()));
                    break;
                case Interval.Wöchentlich:
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.IsMon.ToString(), interval.SettingIsMontag.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.IsTue.ToString(), interval.SettingIsDienstag.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.IsWed.ToString(), interval.SettingIsMitwoch.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.IsThu.ToString(), interval.SettingIsDonnerstag.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.IsFri.ToString(), interval.SettingIsFreitag.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.IsSat.ToString(), interval.SettingIsSamstag.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.IsSun.ToString(), interval.SettingIsSonntag.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.WochentlichUm.ToString(), interval.SettingWochentlichUm.ToString()));
                    break;
                case Interval.Monatlich:
                    // TagVonMonat is written as its number; GetSettingOfInt reads it with default
                    // 1.
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.TagVonMonat.ToString(), interval.SettingTagVonMonat.ToString()));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.MonatlichUm.ToString(), interval.SettingMonatlichUm.ToString()));
                    break;
                case Interval.Jährlich:
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.JahrlichTag.ToString(), interval.SettingJahrlichTag.ToString("yyyyMMdd")));
                    SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                        SyncSettingsEnum.JahrlichUm.ToString(), interval.SettingJahrlichUm.ToString()));
                    break;
                case Interval.Sofort:
                    break;
            }

            // Fixe is not stored. Readers then fall back to the per-interval default, so Fixe must
            // match the value those defaults imply, or it will read back differently.
            if (interval.RelativeView != BerichtRelativeView.Fixe)
                SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, syncJob.SyncJobId,
                    SyncSettingsEnum.RelativeView.ToString(), ((int)interval.RelativeView).ToString()));

            // Report parameters are written after the interval settings and also clear and re-add
            // users and units of the job.
            SaveParameters(berichtParameter, I18N, syncJob);

            // Id 0 records no creator object.
            if (MitarbeiterService.GetLoggedUser().ID > 0)
            {
                //add Creator
                SyncServiceSettingsDB.AddOneJobHasObject(syncJob.SyncJobId, SyncJobHasObjectTyp.BerichtTemplateUser,
                    MitarbeiterService.GetLoggedUser().ID, null);
            }

            // Returns the id from the save, which for an update is the id passed in, as far as
            // AddUpdateJob reports it.
            return syncJobId2;
        }

        /// <summary>
        /// Copies both numeric and I18N settings to the new job id. The new job must already have
        /// its id assigned.
        /// </summary>
        public static void CopyParametersToNewJob(SyncServiceJob altJob, SyncServiceJob newJob)
        {
            // Each loaded setting is relabelled with the new job id and saved, so the old job's
            // settings stay as they were. Attached objects are not copied here.
            var parameters = SyncServiceSettingsDB.GetSyncServiceSettings(SyncSettingsTyp.JobIntervalHasValue, altJob.SyncJobId);
            foreach (var setting in parameters)
            {
                setting.ContextId = newJob.SyncJobId;
                SaveSyncServiceSetting(setting);
            }
            // The same relabel-and-save is done for the string settings under JobStringHasValue.
            var I18NParameters = SyncServiceSettingsDB.GetSyncServiceSettings(SyncSettingsTyp.JobStringHasValue, altJob.SyncJobId);
            foreach (var setting in I18NParameters)
            {
                setting.ContextId = newJob.SyncJobId;
                SaveSyncServiceSetting(setting);
            }
        }

        /// <summary>
        /// Writes each report parameter as a job setting or attached object. Users and org units
        /// are removed first so a resave replaces them. Casts assume each key carries the exact
        /// type shown and throw otherwise. Unknown keys are only logged.
        /// </summary>
        public static void SaveParameters(StringHashMap berichtParameter, StringHashMap I18N, SyncServiceJob newJob)
        {
            // Users and units are cleared first, so a parameter map without Mitarbeiter or
            // Abteilungen leaves the job with none of them. Other object types are not cleared
            // here.
            SyncServiceSettingsDB.DeletOneObjectsFromJob(newJob.SyncJobId, SyncJobHasObjectTyp.UserOfReport);
            SyncServiceSettingsDB.DeletOneObjectsFromJob(newJob.SyncJobId, SyncJobHasObjectTyp.OrgUnitOfReport);

            // Parameters are handled in list order; each key either writes settings, adds objects
            // or is logged.
            foreach (var item in berichtParameter.GetList())
            {
                string key = item.Label;
                object value = item.Value;
                switch (key)
                {
                    // BerichtTyp is already stored as the job's ContextTyp.
                    case BerichtParameter.BerichtTyp:
                        continue;
                    case BerichtParameter.Mitarbeiter:

                        // The value must be an ObservableCollection of Mitarbeiter; each user is
                        // attached by ID.
                        foreach (Mitarbeiter mitarbeiter in (ObservableCollection<Mitarbeiter>)value)
                        {
                            SyncServiceSettingsDB.AddOneJobHasObject(newJob.SyncJobId,
                                SyncJobHasObjectTyp.UserOfReport, mitarbeiter.ID);
                        }

                        break;
                    case BerichtParameter.Abteilungen:
                        // Unit ids are cast to ulong for storage.
                        foreach (OrganisationalUnit org in ((ObservableCollection<OrganisationalUnit>)value))
                        {
                            SyncServiceSettingsDB.AddOneJobHasObject(newJob.SyncJobId,
                                SyncJobHasObjectTyp.OrgUnitOfReport, (ulong)org.ID);
                        }

                        break;
                    case BerichtParameter.ToSentTyp:
                        {
                            // The enum is stored as its integer value.
                            var valueInt = (int)(BerichtToSentTyp)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.Sendto.ToString(), valueInt.ToString()));
                        }
                        break;
                    case BerichtParameter.Von:
                        {
                            // Only the date part is kept; a time on the DateTime is dropped.
                            DateTime startZeit = (DateTime)value;

                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.SettingVom.ToString(), startZeit.Date.ToString("yyyyMMdd")));

                        }
                        break;
                    case BerichtParameter.Bis:
                        {
                            DateTime endZeit = (DateTime)value;

                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.SettingVondBis.ToString(), endZeit.Date.ToString("yyyyMMdd")));

                        }
                        break;
                    case BerichtParameter.Jahr:
                        {
                            DateTime jahr = (DateTime)value;

                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.Jahr.ToString(), jahr.Date.ToString("yyyyMMdd")));

                        }
                        break;
                    case BerichtParameter.IsIndustriestunden:
                        {
                            bool isIndu = (bool)value;

                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.IsIndustriestunden.ToString(), isIndu.ToString()));
                        }
                        break;
                    case BerichtParameter.CalendarEntryTypes:
                        {
                            // Each entry type is attached by its ID cast to ulong.
                            var calendarEntryTypes = (ObservableCollection<CalendarEntryType>)value;

                            for (int i = 0; i < calendarEntryTypes.Count; i++)
                            {
                                SyncServiceSettingsDB.AddOneJobHasObject(newJob.SyncJobId,
                                    SyncJobHasObjectTyp.CalendarEntryTypesOfReport, (ulong)calendarEntryTypes[i].ID);
                            }
                        }
                        break;
                    case BerichtParameter.Status:
                        {
                            var calendarEntryChanges = (ObservableCollection<CalendarEntryChange>)value;

                            for (int i = 0; i < calendarEntryChanges.Count; i++)
                            {
                                // Changes are attached with numeric id 0 and their ChangeID as the
                                // string id.
                                SyncServiceSettingsDB.AddOneJobHasObject(newJob.SyncJobId,
                                    SyncJobHasObjectTyp.CalendarEntryChangesOfReport, 0, calendarEntryChanges[i].ChangeID);
                            }
                        }
                        break;
                    case BerichtParameter.IsAllStatusChecked:
                        {
                            bool isAllStatusChecked = (bool)value;

                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.IsAllStatusChecked.ToString(), isAllStatusChecked.ToString()));
                        }
                        break;
                    case BerichtParameter.AnAbwesenheiten:
                        {
                            var anAbwesenheits = (List<EvrolorAnAbwesenheitPresentationElement>)value;

                            foreach (var anAbwesenheit in anAbwesenheits)
                            {
                                // Entries are attached by Name as the string id, with numeric id
                                // 0.
                                SyncServiceSettingsDB.AddOneJobHasObject(newJob.SyncJobId,
                                    SyncJobHasObjectTyp.AnAbwesenheit, 0, anAbwesenheit.Name);
                            }
                        }
                        break;
                    case BerichtParameter.dpKWVon:
                        {
                            var value2 = (DateTime)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.dpKWVom.ToString(), value2.Date.ToString("yyyyMMdd")));
                        }
                        break;
                    case BerichtParameter.DpKWBis:
                        {
                            var value2 = (DateTime)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.DpKWBis.ToString(), value2.Date.ToString("yyyyMMdd")));
                        }
                        break;
                    case BerichtParameter.istHochformat:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.IsHochformat.ToString(), value2.ToString()));
                        }
                        break;
                    case "serichtTyp.Short.Qualifikation":
                        {
                            // This key is matched by a string literal rather than a
                            // BerichtParameter constant; its value is stored under SkillShort.
                            var value2 = (string)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.SkillShort.ToString(), value2));
                        }
                        break;
                    case BerichtParameter.stringVon:
                        {
                            var value2 = (string)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.stringKW.ToString(), value2));
                        }
                        break;
                    case BerichtParameter.stringKW:
                        {
                            var value2 = (string)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.stringVon.ToString(), value2));
                        }
                        break;
                    case BerichtParameter.SelectedSkills:
                        {
                            var skills = (ObservableCollection<SkillVM>)value;
                            foreach (var skill in skills)
                            {
                                // Each selected skill is attached by ID cast to ulong.
                                SyncServiceSettingsDB.AddOneJobHasObject(newJob.SyncJobId,
                                    SyncJobHasObjectTyp.SkillOfReport, (ulong)skill.ID);
                            }
                        }
                        break;
                    case BerichtParameter.CustomTitle:
                        {
                            var value2 = (string)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.CustomTitle.ToString(), value2));
                        }
                        break;
                    case BerichtParameter.SelectYear:
                        {
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.SelectYear.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.SelectMonth:
                        {
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.SelectMonth.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.SelectYearBis:
                        {
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.SelectYearBis.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.SelectMonthBis:
                        {
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.SelectMonthBis.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.MonatAnzahl:
                        {
                            // The value must be a double; an int under this key fails the unboxing
                            // cast.
                            var value2 = (double)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.MonatAnzahl.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.ArbeitsTageColor:
                        {
                            var value2 = (System.Windows.Media.Color)value;
                            // Colors are stored through ColorConverter as a string such as
                            // "#FF00FF00", so they can be parsed back.
                            string value3 = new System.Windows.Media.ColorConverter().ConvertToString(value2);
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ArbeitsTageColor.ToString(), value3));
                        }
                        break;
                    case BerichtParameter.FreieTageColor:
                        {
                            var value2 = (System.Windows.Media.Color)value;
                            // Stored in the same string form as ArbeitsTageColor.
                            string value3 = new System.Windows.Media.ColorConverter().ConvertToString(value2);
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.FreieTageColor.ToString(), value3));
                        }
                        break;
                    case BerichtParameter.chkPrintLegend:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPrintLegend.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkIgnoreApplicationEntries:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkIgnoreApplicationEntries.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkDisplayOrgUnits:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkDisplayOrgUnits.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkShowHolidays:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkShowHolidays.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkPrintProjects:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPrintProjects.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkLeaveColumn:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkLeaveColumn.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkRemLeaveColumn:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkRemLeaveColumn.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkSkipUserWithoutData:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkSkipUserWithoutData.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkPrintSubstitutes:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPrintSubstitutes.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkPlain:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPlain.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkDisplayPersonalNumber:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkDisplayPersonalNumber.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.LCID:
                        {
                            // The culture id is stored as its decimal string.
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.LCID.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.PrioritaatVon:
                        {
                            // PrioritaatVon is stored under the Priority setting name.
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.Priority.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.Year:
                        {
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.Year.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkIgnoreApplicationEntries2:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkIgnoreApplicationEntries2.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkPrintSickLeave:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPrintSickLeave.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkPrintHolidays:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPrintHolidays.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkPrintLegend2:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPrintLegend2.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.chkPrintLeaveTable:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.chkPrintLeaveTable.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.printStellvetretung:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.printStellvetretung.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.PersonalNummerAnzeigen:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ReportParameterPersonalNumber.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.EintrageInfoAnzeigen:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ReportParameterShowEntrieInfo.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.UrlaubsuebersichtDreiSpaltenAnzeigen:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ReportParameterLeaveColumn.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.MitarbeiterAusgeblendete:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ReportParameterSkipUserWithoutData.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.MitGerburtsTag:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ReportParameterPrintBirthday.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.KomplteteBericht:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ReportParameterPrintComplet.ToString(), value2.ToString()));
                        }
                        break;

                    case BerichtParameter.IstVerfallsDatum:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ByExpiryDateVerfalsDatum.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.VerfallsYear:
                        {
                            var value2 = (int)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ByExpiryDateExpiryYear.ToString(), value2.ToString()));
                        }
                        break;
                    case BerichtParameter.VerfallsFixDatum:
                        {
                            var value2 = (DateTime)value;
                            // Unlike Von and Bis, the date is formatted without taking .Date
                            // first; the format keeps only year, month and day anyway.
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ByExpiryDateFixDatum.ToString(), value2.ToString("yyyyMMdd")));
                        }
                        break;
                    case BerichtParameter.HideNegativeValues:
                        {
                            var value2 = (bool)value;
                            SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobIntervalHasValue, newJob.SyncJobId,
                                SyncSettingsEnum.ByExpiryDateHideNegativeValues.ToString(), value2.ToString()));
                        }
                        break;
                    default:
                        // Unknown keys are logged with the key text and skipped, so saving goes on
                        // with the next parameter.
                        AppLogManager.Important("Method: AddTemplateOfReportInSql, key: " + key + "ist leer", LogAppModul.clrClient);
                        break;
                }
            }

            // Every I18N label is stored verbatim as a JobStringHasValue setting. Values must be
            // strings.
            foreach (var item in I18N.GetList())
            {
                // The label is the setting name, so any text can become a key here.
                string key = item.Label;
                object value = item.Value;
                var value2 = (string)value;
                SaveSyncServiceSetting(new SyncSetting(SyncSettingsTyp.JobStringHasValue, newJob.SyncJobId, key, value2));
            }
        }

        /// <summary>
        /// Replaces the whole sent list: it is cleared and then rewritten.
        /// </summary>
        public static void SaveBerichtSentList(List<ulong> sendList, int syncJobId)
        {
            // An empty sendList just clears the sent list.
            SyncServiceSettingsDB.DeletOneObjectsFromJob(syncJobId, SyncJobHasObjectTyp.BerichtSentList);
            foreach (var item in sendList)
            {
                SyncServiceSettingsDB.AddOneJobHasObject(syncJobId, SyncJobHasObjectTyp.BerichtSentList,
                    item);
            }
        }

        public static void AddJobHasObject(SyncServiceJob job)
        {
            // Objects are added without clearing existing ones first.
            foreach (SyncJobHasObject item in job.HasObjectsList.GetAllList())
            {
                SyncServiceSettingsDB.AddOneJobHasObject(job.SyncJobId, item.ObjectTyp, item.ObjectId,
                    item.ObjectStringId);
            }
        }

        /// <summary>
        /// Reloads a job from the database into the same instance. It marks the job enabled and
        /// recomputes NextTermin from the reloaded interval settings, not from the stored value.
        /// </summary>
        public static void RefreshServiceJob(ref SyncServiceJob job)
        {
            // The stored job is read into a new object and then copied field by field into the
            // caller's instance.
            SyncServiceJob newJob = SyncServiceSettingsDB.GetSyncServiceJob(job.SyncJobId);
            job.Name = newJob.Name;
            job.UserId = newJob.UserId;
            job.JobTyp = newJob.JobTyp;
            job.ContextTyp = newJob.ContextTyp;
            // Only Interval is copied into the existing IntervalDaten, and the settings for that
            // interval are reloaded two lines below.
            job.IntervalDaten.Interval = newJob.IntervalDaten.Interval;
            job.IntervalDaten.IntervalName = GetIntervalName(newJob.IntervalDaten.Interval);
            job.LastTerminIsOK = newJob.LastTerminIsOK;
            job.LastTermin = newJob.LastTermin;
            job.IstNurEinaml = newJob.IstNurEinaml;
            job.LinkToJobId = newJob.LinkToJobId;
            UpdateSettingsOfJob(ref job);
            job.HasObjectsList = SyncServiceSettingsDB.GetJobHasObjects(job.SyncJobId);
            // IsEnable is set true on every refresh, whatever the stored state.
            job.IsEnable = true;
            // Computed after UpdateSettingsOfJob, so the reloaded settings determine the date.
            job.NextTermin = job.IntervalDaten.GetNexttermin();
        }

        public static SyncServiceJob GetSyncServiceJob(int syncServiceJobId)
        {
            // Interval settings and objects are loaded on top of the stored row before returning.
            var job = SyncServiceSettingsDB.GetSyncServiceJob(syncServiceJobId);
            UpdateSettingsOfJob(ref job);
            job.HasObjectsList = SyncServiceSettingsDB.GetJobHasObjects(syncServiceJobId);
            return job;
        }

        public static SyncJobHasObjectList GetSyncJobHasObjectList(int syncServiceJobId)
        {
            return SyncServiceSettingsDB.GetJobHasObjects(syncServiceJobId);
        }

        public static bool DeleteSyncServiceSettingsOfTyp(SyncSettingsTyp settingTyp, int contextId)
        {
            // Deletes all settings of one type whose context is this id.
            return SyncServiceSettingsDB.DeleteSyncServiceSettingsOfTyp(settingTyp, contextId);
        }

        /// <summary>
        /// The settings and objects are removed only when the job row was deleted. The result is
        /// false if any of the three steps fails, and later steps are skipped after a failure.
        /// </summary>
        public static bool DeleteSyncServiceJob(SyncSettingsTyp settingTyp, int syncServiceJobId)
        {
            // The job row is deleted first; if that fails, settings and objects stay in place.
            bool result = SyncServiceSettingsDB.DeleteSyncServiceJob(syncServiceJobId);
            if (result == true)
            {
                // && skips the object delete when the settings delete failed.
                result = result && SyncServiceSettingsDB.DeleteSyncServiceSettingsOfTyp(settingTyp, syncServiceJobId);
                result = result && SyncServiceSettingsDB.DeletAllObjectsFromJob(syncServiceJobId);
            }
            return result;
        }

        /// <summary>
        /// Returns null when nothing is due. Otherwise it loads the owner and the interval settings
        /// and objects that the service needs to run the job.
        /// </summary>
        public static SyncServiceJob GetNextSyncServiceJob()
        {
            // The database layer picks the due job; this method only fills in what the run needs.
            var job = SyncServiceSettingsDB.GetNextSyncServiceJob();
            if (job == null) return null;

            // The owner is loaded as a full user through GetUser, unlike the list methods that use
            // GetMitarbeiter.
            job.User = MitarbeiterService.GetUser(job.UserId, false, false, false, false, true);
            UpdateSettingsOfJob(ref job);
            job.HasObjectsList = SyncServiceSettingsDB.GetJobHasObjects(job.SyncJobId);

            return job;
        }



        #region SendMessages
        public static UserMessageList GetUnsentMessages(bool needUsers = true)
        {
            // needUsers is passed through; by default the user data is requested as well.
            return SyncServiceSettingsDB.GetUnsentMessages(needUsers);
        }

        public static ulong SetUserMailMessageSent(UserMessage userMsg, bool isSent)
        {
            // Marks one user message sent or not and returns the ulong that the database layer
            // reports.
            return SyncServiceSettingsDB.SetUserMailMessageSent(userMsg, isSent);
        }
        #endregion SendMessages


        #region Calendar
        public static CalendarEntryList GetUnsyncedCalendarEntries()
        {
            // Returns calendar entries the database layer reports as unsynced.
            return SyncServiceSettingsDB.GetUnsyncedCalendarEntries();
        }

        public static bool SetCalendarEntrySyncStatus(CalendarEntry calEntry, bool status, bool skipTrans = true)
        {
            // skipTrans is passed through unchanged, defaulting to true.
            return SyncServiceSettingsDB.SetCalendarEntrySyncStatus(calEntry, status, skipTrans);
        }

        public static bool UpdateLastTermin(int syncId, bool lastTerminIsOK)
        {
            // Records whether the last run succeeded for the given job id.
            return SyncServiceSettingsDB.UpdateLastTermin(syncId, lastTerminIsOK);
        }
        #endregion Calendar


        #endregion Berichte
        #region Finger

        public static string GetNameOfFingerReader(int machineId)
        {
            // An empty or whitespace result is treated by SentBuchungToZE as having no name.
            return SyncServiceSettingsDB.GetNameOfFingerReader(machineId);
        }

        /// <summary>
        /// Adds localized action labels in the requested language to each reader.
        /// </summary>
        public static List<FingerReader> GetConnectedFingerReaders(string lang = "de-DE")
        {
            // Labels are set on each returned reader in the language passed, not the UI language.
            var list = SyncServiceSettingsDB.GetConnectedFingerReaders();
            foreach (var item in list)
            {
                item.LblGoToWeb = SuiteI18N.Res("SyncServiceTabFingerGoToWeb", lang);
                item.LblReaderRename = SuiteI18N.Res("SyncServiceTabFingerRenameDevice", lang);
                item.LblReadrRemove = SuiteI18N.Res("SyncServiceTabFingerRemoveDeviceFromZE", lang);
                item.LblAllDataDelete = SuiteI18N.Res("SyncServiceTabFingerAllDataDelete", lang);
                item.LblDeviceReboot = SuiteI18N.Res("SyncServiceTabFingerReboot", lang);
            }
            return list;
        }

        public static int ConnectFingerReader(FingerReader finger)
        {
            // Returns the int the database layer gives for the connected reader.
            return SyncServiceSettingsDB.ConnectFingerReader(finger);
        }

        public static bool UpdateFingerReaderName(FingerReader finger, string newName)
        {
            return SyncServiceSettingsDB.UpdateFingerReaderName(finger, newName);
        }

        public static bool UpdateFingerIsOnline(FingerReader finger, bool newStatus)
        {
            // Stores the reader's online flag.
            return SyncServiceSettingsDB.UpdateFingerIsOnline(finger, newStatus);
        }

        public static bool RemoveFingerReader(FingerReader finger)
        {
            return SyncServiceSettingsDB.RemoveFingerReader(finger);
        }

        #endregion Finger
        #region Finger Buchungen Sent

        private static System.Nullable<bool> IsBuchungExixt(DataOffBuchung buchung)
        {
            // The nullable result carries three states that SentBuchungToZE maps to its own return
            // values.
            return SyncServiceSettingsDB.IsBuchungExixt(buchung);
        }

        /// <summary>
        /// Posts one fingerprint booking as a time entry. Returns true when it was posted and any
        /// net-time follow-up ran, null when the booking already exists (nothing is written), and
        /// false when the existence check returned null or either stage threw. Error texts are
        /// appended to messages rather than thrown, so callers must inspect the list.
        /// </summary>
        public static System.Nullable<bool> SentBuchungToZE(DataOffBuchung buchung, LoginInfo loginInfo, ref List<string> messages, bool istMitfPflegen = true)
        {
            // Stays null unless SetManualTimeStamp returns an id; the net-time stage uses it for
            // Login and Logout.
            System.Nullable<long> timestampId = null;
            // Stays empty if the failure happens before the reader lookup, so an early error
            // message then has no reader prefix.
            string extraMessage = "";
            try
            {
                // The lookup is tri-state. Null leads to false, true means a duplicate and leads
                // to null, and only false lets the booking through. This keeps a re-sent device
                // record from creating a second time entry.
                var existBuchung = IsBuchungExixt(buchung);
                if (existBuchung == null)
                    return false;
                if (existBuchung == true)
                    return null;

                var finger = GetNameOfFingerReader(buchung.MachineId);
                // Example: a reader named "Door" with MachineId 4 gives "Finger reader 'Door',
                // MachineId:4 ".
                if (String.IsNullOrWhiteSpace(finger))
                    extraMessage = $"Finger reader, MachineId:{buchung.MachineId} ";
                else
                    extraMessage = $"Finger reader '{finger}', MachineId:{buchung.MachineId} ";
                // loginInfo is mutated in place. Its TimeStamp and LoggedUser are set to the
                // booking's values here, and the net-time stage below reads LoggedUser from it.
                loginInfo.TimeStamp = buchung.TimeStamp;
                // The user is loaded by the booking's UserId, not by whoever is logged in on the
                // client.
                loginInfo.LoggedUser = SingletonBusinessFacade.Instance.GetUserByID(buchung.UserId, false, false, false, false, true);

                TimeTableEntryRequest request = new TimeTableEntryRequest();
                // Request fields come straight from the booking; TypeID and IsStart are set by the
                // switch below.
                request.UserID = buchung.UserId;
                request.TimeStamp = buchung.TimeStamp;
                request.Comment = buchung.Comment;
                request.IsPending = false;
                // Marks the request as coming from a finger reader and not pending, so it is
                // booked directly rather than queued as a request.
                request.isFingerEntry = true;
                // Login and Logout map to TypeID 0; Ankunft and Gehen map to TypeID 1. IsStart is
                // true for the opening event of each pair. Any other BuchungTyp leaves IsStart and
                // TypeID at their defaults.
                switch (buchung.buchungTyp)
                {
                    case BuchungTyp.Login:
                        request.IsStart = true;
                        request.TypeID = 0;
                        break;

                    case BuchungTyp.Logout:
                        request.IsStart = false;
                        request.TypeID = 0;
                        break;

                    case BuchungTyp.Ankunft:
                        request.IsStart = true;
                        request.TypeID = 1;
                        break;

                    case BuchungTyp.Gehen:
                        request.IsStart = false;
                        request.TypeID = 1;
                        break;

                }
                // The comment attached to the entry uses the reader name when one is stored, and
                // falls back to a text carrying the MachineId.
                string actionComment = GetNameOfFingerReader(buchung.MachineId);
                // The reader name is looked up again here. SetManualTimeStamp gets an empty action
                // comment, and this text is attached afterwards through AddCommentToTimeStamp.
                if (String.IsNullOrWhiteSpace(actionComment))
                    actionComment = String.Format(SuiteI18N.Res("SyncServicActionComment"), buchung.MachineId);
                else
                    actionComment = String.Format(SuiteI18N.Res("SyncServicActionCommentwithName"), actionComment);

                // The time entry is written before any net-time checks run. A rejection in the
                // second stage therefore only adds a message; the entry stays booked.
                timestampId = SetManualTimeStamp(loginInfo, request, "", istMitfPflegen);
                // AddCommentToTimeStamp returns without action when SetManualTimeStamp gave no id.
                AddCommentToTimeStamp(timestampId, actionComment);

            }
            catch (Exception ex)
            {
                // The message carries the reader description, user, booking type and local
                // timestamp, so the caller can report which record failed.
                string message = extraMessage + "; Fehler bei SetManualTimeStamp. UserId:" + buchung.UserId + ", BuchungTyp:" + buchung.buchungTyp.ToString() + ", TimeStamp:" + buchung.TimeStamp.DateTime.ToString("G") + ". Windows messge: ";
                // Only the exception message is appended; no stack trace is recorded.
                message += ex.Message;
                messages.Add(message);
                // After a first-stage failure the net-time stage does not run.
                return false;
            }

            // Second stage: net-time correction per booking type. It runs only after a successful
            // post and has its own error handling, so a failure here is reported with the
            // "NettoZeit" prefix.
            try
            {
                // BuchungTyp values outside these four cases pass this stage unchanged and the
                // method returns true.
                switch (buchung.buchungTyp)
                {
                    case BuchungTyp.Login:
                        // A Login after the net-time window feeds the correction with the new
                        // timestamp id. Otherwise the window bounds are looked up and a rejection
                        // text is reported.
                        if (!NettoZeitKorrektur.IstTimeStampNachNettoZeit(loginInfo.LoggedUser, buchung.TimeStamp))
                            NettoZeitKorrektur.IsCalculateToNettoZeit(loginInfo, NettoZeitKorrekturTyp.Login, timestampId);
                        else
                        {
                            // The window bounds are looked up only to build the rejection text.
                            var NettoZeit_VonBis = NettoZeitKorrektur.GetNettoZeit_VonBis(loginInfo.LoggedUser, buchung.TimeStamp);
                            string ErrorMessage;
                            // Both bounds must be present for the localized message. Otherwise a
                            // fixed text is used.
                            if (NettoZeit_VonBis.Key != null && NettoZeit_VonBis.Value != null)
                            {
                                ErrorMessage = DataLocalizer.Instance.LocalizeNettoZeitMessage(NettoZeit_VonBis.Key.Value, NettoZeit_VonBis.Value.Value);
                            }
                            else
                                ErrorMessage = "Abgelehnt! NettoZeit (bis) ist definiert";
                            if (!String.IsNullOrWhiteSpace(extraMessage + ", " + ErrorMessage))
                            {
                                // Unlike the Ankunft branch, the Login rejection text is added
                                // without the reader prefix.
                                messages.Add(ErrorMessage);
                            }
                        }
                        break;

                    case BuchungTyp.Logout:
                        // Logout always feeds the correction with the new timestamp id, with no
                        // window check.
                        NettoZeitKorrektur.IsCalculateToNettoZeit(loginInfo, NettoZeitKorrekturTyp.Logout, timestampId);
                        break;

                    case BuchungTyp.Ankunft:
                        // An Ankunft before the net-time window produces a rejection message. Any
                        // other Ankunft needs no correction.
                        if (NettoZeitKorrektur.IstTimeStampVorNettoZeit(loginInfo.LoggedUser, buchung.TimeStamp))
                        {
                            var NettoZeit_VonBis = NettoZeitKorrektur.GetNettoZeit_VonBis(loginInfo.LoggedUser, buchung.TimeStamp);
                            string ErrorMessage;
                            if (NettoZeit_VonBis.Key != null && NettoZeit_VonBis.Value != null)
                            {
                                ErrorMessage = DataLocalizer.Instance.LocalizeNettoZeitMessage(NettoZeit_VonBis.Key.Value, NettoZeit_VonBis.Value.Value);
                            }
                            else
                                ErrorMessage = "Abgelehnt! NettoZeit (von) ist definiert.";
                            
                            // ErrorMessage is never empty here, so the text is added with the
                            // reader prefix.
                            if (!String.IsNullOrWhiteSpace(ErrorMessage))
                            {
                                messages.Add(extraMessage + ", " + ErrorMessage);
                            }
                        }
                        break;

                    case BuchungTyp.Gehen:
                        {
                            // Gehen clears the user's paused state, so a pause left open does not
                            // carry past leaving.
                            SingletonBusinessFacade.Instance.ClearPausedState(loginInfo.LoggedUser);
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                // The second-stage message names NettoZeit so callers can tell it apart from a
                // failed post; the time entry itself remains.
                string message = "fehler bei NettoZeit. UserId:" + buchung.UserId + ", BuchungTyp:" + buchung.buchungTyp.ToString() + ", TimeStamp:" + buchung.TimeStamp.DateTime.ToString("G") + ". Windows messge: ";
                message += ex.Message;
                messages.Add(extraMessage + ", " + message);
                return false;
            }
            // true means the entry was posted and the net-time stage ended without throwing, even
            // if it added a rejection message.
            return true;
        }

        /// <summary>
        /// Null-guard: bookings whose post returned no id get no comment.
        /// </summary>
        private static void AddCommentToTimeStamp(long? timeStampID, string comment)
        {
            // A null id means no entry was created, so there is nothing to attach a comment to.
            if (!timeStampID.HasValue) return;
            SingletonBusinessFacade.Instance.AddCommentToTimeStamp(timeStampID, comment);
        }

        public static long? SetManualTimeStamp(LoginInfo session, TimeTableEntryRequest timeStamp,
            string actionComment, bool istMitfPflegen = true)
        {
            // Passes all arguments unchanged and returns the id of the new entry, or null, as
            // given by the Facade.
            return SingletonBusinessFacade.Instance.SetManualTimeStamp(session, timeStamp, actionComment, istMitfPflegen);
        }


        #endregion Finger Buchungen Sent
    }
}
