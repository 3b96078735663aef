/*
 * Copies calendar entries and out-of-office replies from the application's database into up to two
 * Exchange connections, each held in a CustomExchangeService. The static entry points EWSJobStart
 * and OutOfOfficeStart first load the exchange settings into a static list that
 * CustomExchangeService shares. They then create the single EWSClient instance if needed,
 * reconfigure both connections through SetEWS_1 and SetEWS_2, load the day boundaries, and only
 * then run the job on that instance. Calendar sync walks the unsynced entries and writes them to,
 * or deletes them from, personal, deputy, public-folder and team-leader calendars, marking an
 * entry synced only when every step succeeded. Out-of-office jobs work out, per user, when the
 * next presence begins and set or clear the automatic reply on each activated connection.
 */
using Evrolor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using WebServicesData = Microsoft.Exchange.WebServices.Data;

namespace GalriNex
{
	/// <summary>
	/// Instances are created only through UpdateExchangeService, which keeps one in the static
	/// instance field, so the two connections and the Cryptor persist from one job to the next.
	/// </summary>
	public class EWSClient
	{
		/// <summary>
		/// Scheme used for every EWS URL built directly from a server name; Autodiscover redirects
		/// are checked separately by RedirectionUrlValidationCallback.
		/// </summary>
		private static string ewsProtocol = "https";

		private static string ewsPath = "/ews/Exchange.asmx";

		/// <summary>
		/// The day boundaries are reloaded from settings by LoadDaySettings on every job start and
		/// read by GetNextUserOOFPresenceTime and the OOF methods.
		/// </summary>
		private static TimeSpan morningFrom;

		/// <summary>
		/// Public, unlike the other boundaries; the OOF code uses it as the split between morning
		/// and afternoon, so an absence whose first day starts in the afternoon gets a reply start
		/// of 12:00 with the default value.
		/// </summary>
		public static TimeSpan morningTo;

		private static TimeSpan afternoonTo;

		/// <summary>
		/// Created on the first call to UpdateExchangeService and reused afterwards, so connection
		/// state carries over between jobs.
		/// </summary>
		private static EWSClient instance = null;

		/// <summary>
		/// Alias for a static on CustomExchangeService, so assigning it here also replaces the
		/// settings the connection objects read. It must be loaded before SetEWS_1, SetEWS_2 or any
		/// sync work runs.
		/// </summary>
		private static SyncSettingsList syncSettings_EWS { get => CustomExchangeService.syncSettings_EWS; set => CustomExchangeService.syncSettings_EWS = value; }

		/// <summary>
		/// First Exchange connection; its isStopped flag decides whether the wrapper methods call
		/// it at all.
		/// </summary>
		private CustomExchangeService ewsService_1 = new CustomExchangeService();

		/// <summary>
		/// Second connection, configured from the exchangeService_2_* settings and called after the
		/// first in every wrapper.
		/// </summary>
		private CustomExchangeService ewsService_2 = new CustomExchangeService();

		/// <summary>
		/// Decrypts the stored passwords and client secrets each time a connection is configured.
		/// </summary>
		private Cryptor cryptor;

		public EWSClient()
		{
			this.cryptor = new Cryptor();
		}

		/// <summary>
		/// Searches the directory configuration partition of the given domain for the Exchange
		/// server object whose name equals this machine's host name, and logs that object's
		/// serialNumber as the server version. An empty or whitespace domain returns at once. Any
		/// directory or lookup failure is caught and logged, so the caller never receives an
		/// exception.
		/// </summary>
		public static void getExchangeServerVersion(int ewsNo, SyncService service, string domain, string ewsUserName, string ewsPassWord)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(domain))
				{
					return;
				}
				System.DirectoryServices.DirectoryEntry rootDSE = new System.DirectoryServices.DirectoryEntry($"LDAP://{domain}/rootDSE");
				Uri ews = new Uri($"{ewsProtocol}://{domain}{ewsPath}");
				// configurationNamingContext holds the distinguished name of the forest's
				// configuration partition, where Exchange server objects are stored; the searcher
				// below is rooted there.
				string exConfigUrl = rootDSE.Properties["configurationNamingContext"].Value.ToString();
				System.DirectoryServices.DirectorySearcher searcher = new System.DirectoryServices.DirectorySearcher(new System.DirectoryServices.DirectoryEntry(($"LDAP://{domain}/{exConfigUrl}")), "(&(objectClass=msExchExchangeServer))");
				// FindAll returns every Exchange server object in that partition; the loop looks
				// for the local one.
				System.DirectoryServices.SearchResultCollection exH = searcher.FindAll();
				string exServerVersion = string.Empty;
				foreach (System.DirectoryServices.SearchResult mbSearchResult in exH)
				{
					System.DirectoryServices.DirectoryEntry mbDirectoryEntry = mbSearchResult.GetDirectoryEntry();
					// The comparison ignores letter case. A server object with no name or
					// serialNumber value throws at ToString and ends up in the catch.
					if (string.Equals(mbDirectoryEntry.Properties["name"].Value.ToString(), Dns.GetHostName(), StringComparison.InvariantCultureIgnoreCase))
					{
						exServerVersion = mbDirectoryEntry.Properties["serialNumber"].Value.ToString();
						AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0UL, (int)EvroLorSyncJobs.service_start, service.HostName + ": EWS No1, version: " + exServerVersion);
						// Only the first matching server is logged.
						break;
					}
				}
			}
			catch (Exception ex)
			{
				AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, 0UL, (int)EvroLorSyncJobs.service_start, $"{service.HostName}: EWS No{ewsNo}, Error, Windows Message: {ex.Message}");
			}
		}

		/// <summary>
		/// Public start of a calendar sync job. The order of these steps is required: the settings
		/// must be loaded first because SetEWS_1, SetEWS_2 and LoadDaySettings read them, and
		/// UpdateExchangeService creates the instance that the last line uses. The bool result of
		/// EWSJobContinue is not passed on.
		/// </summary>
		public static void EWSJobStart(SyncService service, SyncServiceJob job)
		{
			syncSettings_EWS = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.exchangeSettings);
			UpdateExchangeService(service, job);
			LoadDaySettings();
			instance.EWSJobContinue(service, job);
		}

		/// <summary>
		/// Creates the shared instance on first use and reconfigures both connections; each SetEWS
		/// call decides on its own whether anything needs to change.
		/// </summary>
		private static void UpdateExchangeService(SyncService service, SyncServiceJob job)
		{
			if (instance == null)
				instance = new EWSClient();
			instance.SetEWS_1(service, job);
			instance.SetEWS_2(service, job);
		}

		/// <summary>
		/// Reads the three day boundaries, passing 08:00, 12:00 and 16:00 to ToTimeSpan as
		/// defaults. The values are static and are used by every later OOF calculation until the
		/// next job reloads them.
		/// </summary>
		private static void LoadDaySettings()
		{
			morningFrom = (TimeSpan)syncSettings_EWS.ToTimeSpan(SyncSettingsEnum.exchangeMorningFrom, new TimeSpan(8, 0, 0));
			morningTo = (TimeSpan)syncSettings_EWS.ToTimeSpan(SyncSettingsEnum.exchangeMorningTo, new TimeSpan(12, 0, 0));
			afternoonTo = (TimeSpan)syncSettings_EWS.ToTimeSpan(SyncSettingsEnum.exchangeAfternoonTo, new TimeSpan(16, 0, 0));
		}

		/// <summary>
		/// Runs one calendar sync pass. It returns false only when one of the two outer try blocks
		/// catches an exception; a failure for a single target is logged and only keeps the
		/// affected entry from being marked synced. skipCheck is true for ContextTyp 1 and is
		/// forwarded to every log call and connection call.
		/// </summary>
		private bool EWSJobContinue(SyncService service, SyncServiceJob job)
		{
			string _lang = job.Lang;
			// cmd_trace records the last step reached and appears in the first try block's error
			// log; for example, "4.57" means marking entry 57 failed.
			string cmd_trace = "1";
			bool skipCheck = job.ContextTyp == 1;

			CalendarEntryList dbList;
			try
			{
				string logStr;

				// Load unsynced Calendarentries
				dbList = Facade.Instance.GetUnsyncedCalendarEntries();

				logStr = $"EWS synchronisations; {dbList.Count} UnSyncedCalendarEntries gefunden";
				AppLogManager.Extended(logStr, LogAppModul.SyncService);

				cmd_trace = "2";
				// With absentism sync on, PLAN entries are kept for Exchange; with it off they are
				// filtered out by the loop below.
				bool absentism_activation = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeSyncAbsentism);

				bool updateNeeded = false;
				cmd_trace = "3";
				// First pass: entries that need no Exchange work are marked synced at once. An
				// entry survives only if its type has DoExchangeEntry and it is APPROVAL,
				// APPLICATION, deleted, or PLAN with absentism on. For example, a PLAN entry with
				// absentism off fails every test in the inner group and is marked, while the same
				// entry with absentism on is kept.
				foreach (CalendarEntry entry in dbList)
				{
					// Check UnSynced Entrys and mark sync status if needed
					if (!entry.Type.DoExchangeEntry ||
						(entry.ActualStatus != absenceStates.APPROVAL
						&& !entry.IsDeleted
						&& entry.ActualStatus != absenceStates.APPLICATION
						&& !(entry.ActualStatus == absenceStates.PLAN && absentism_activation)))
					{
						logStr = $"EWS synchronisations;  {entry.User.UserFullName}; CalendarEntryId({entry.ID}); {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}; ActualStatus:{entry.ActualStatus}, stoped";
						AppLogManager.Extended(logStr, LogAppModul.SyncService);
						cmd_trace = $"4.{entry.ID}";
						// Uses the same call that marks an entry after a full successful sync, so
						// the entry is treated as done without any Exchange write.
						Facade.Instance.SetCalendarEntrySyncStatus(entry, true, true);
						updateNeeded = true;
					}
				}
				// Reloading after any marking gives the second loop a list without the entries
				// just marked; without it they would still be sent to Exchange in this run.
				if (updateNeeded)
				{
					cmd_trace = "5.";
					dbList = Facade.Instance.GetUnsyncedCalendarEntries();
				}
			}
			catch (Exception ex)
			{
				// A failure while loading or pre-filtering ends the run before any Exchange call
				// is made.
				AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": Calendar entries synchronize Error(trace:" + cmd_trace + "), Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
				return false;
			}
			if (dbList.Count > 0)
			{
				AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, $"{service.HostName}: New {dbList.Count} calendar entries to synchronize. Start", "", job.JobIdForLog, skipCheck);
			}
			else
			{
				// The "nothing to do" message is written only for ContextTyp 1 or for the first
				// jobs after the service starts; other runs with an empty list log nothing.
				if (job.ContextTyp == 1 || JobManager.ersteJobsNachStart)
				{
					AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": No new calendar entries to synchronize.", "", job.JobIdForLog, skipCheck);
				}
				return true;
			}

			try
			{
				// settings
				bool SyncPublic = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeExchangeSyncRoomFolder);
				// ownInPublic lets pending entries, not only completed ones, into the worker's
				// public folder in step 3.
				bool ownInPublic = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeOwnEntriesInExchangeFolder);
				bool syncPersonal = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeExchangeSyncPersCalendar);
				// syncTeamLeader switches step 5, the team leaders' calendars, on or off in both
				// the add branch and the delete branch.
				bool syncTeamLeader = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeOwnEntriesInDeputyExchangeFolder);
				// Decides which of the user's responsible users receive the entry in step 5:
				// firstTeamLeader stops after the first leader processed, and sameUnit skips
				// leaders from another org unit. The default is firstTeamLeader.
				TeamLeaderOptions syncTL = (TeamLeaderOptions)syncSettings_EWS.ToInt(SyncSettingsEnum.exchangeTeamLeaderOption, (int)TeamLeaderOptions.firstTeamLeader);
				// The deputy flags are forced off when their parent target is off. For example,
				// doSyncPublic and doSyncDeputyPublic are false whenever SyncPublic is false,
				// whatever their own settings say.
				bool doSyncPublic = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeExchangeDeputySyncRoomFolder) && SyncPublic;
				bool doSyncDeputyPublic = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeExchangeDeputySyncPublicCalendar) && SyncPublic;
				bool doSyncDeputy = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeExchangeDeputySyncPersCalendar) && syncPersonal;
				// doNotPublicApproval lets pending entries into the deputy's personal calendar in
				// step 2.
				bool doNotPublicApproval = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeExchangeSyncPublicCalendarStatusP);

				// return if nothing to do
				if (!syncPersonal && !SyncPublic && !syncTeamLeader)
				{
					AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": All synchronizing calendar entries settings are off. Finished.", "", job.JobIdForLog, skipCheck);
					return true;
				}

				// Iterate through entries
				foreach (CalendarEntry entry in dbList)
				{
					List<AbsenceUser> leiterList;
					bool succesfullySynchronized = true;
					string logStr = $"EWS synchronisations for: {entry.User.UserFullName}; CalendarEntryId({entry.ID}); {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}, started";
					AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);

					//TeamLeiter von Abwesende Mitarbeiter
					try
					{
						// Responsible users are loaded once per entry for step 5. A failure leaves
						// an empty list, so the other steps still run.
						leiterList = Facade.Instance.GetResponsibleUsersForUser_2(entry.User.ID);
					}
					catch (Exception ex)
					{
						AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": GetResponsibleUsersForUser for " + entry.User.UserFullName + " error, Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
						leiterList = new List<AbsenceUser>();
					}

					// Add/update branch for entries whose type goes to Exchange and which are
					// completed, pending or planned. Otherwise a deleted entry is handled as a
					// deletion, and anything else is logged and left unsynced.
					if (entry.Type.DoExchangeEntry && (entry.IsCompleted || entry.IsPending || (entry.ActualStatus == absenceStates.PLAN))) //Abwesenheit & Anwesenheit
					{
						// 1. Personal calender for Worker
						try
						{
							// Step 1 needs both the global personal-calendar switch and the user's
							// own opt-in.
							if (syncPersonal && Facade.Instance.UserHasPersonalcalendarSync(entry.User.ID))
							{
								if (!string.IsNullOrWhiteSpace(entry.User.Email))
								{
									if (!AddCalendarEntryToPrivateFolder(service, entry, _lang, job, skipCheck))
										succesfullySynchronized = false;
								}
								else if (!entry.User.EmailIstLeer)
								{
									// An empty address is logged only when EmailIstLeer is false.
									// In this step it does not clear succesfullySynchronized, so
									// the entry can still be marked synced.
									logStr = " E-Mail adress for " + entry.User.UserFullName + " is empty.";
									AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);
								}
							}
						}
						catch (Exception ex)
						{
							logStr = "Personal calendar for " + entry.User.UserFullName + " sync error and skip.";
							AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
							// Clearing leiterList here and in the later catch blocks means step 5
							// writes to no team leader for this entry.
							leiterList = new List<AbsenceUser>();
							succesfullySynchronized = false;
						}

						// 2. Personal calender for deputy
						try
						{
							// The deputy ID must be positive; an entry without a deputy skips this
							// step and counts as success for it.
							if (doSyncDeputy && entry.Deputy != null && entry.Deputy.ID > 0)
							{
								// Completed entries always go to the deputy; pending ones go only
								// when doNotPublicApproval is set.
								if (entry.IsCompleted || (doNotPublicApproval && entry.IsPending))
								{
									if (!string.IsNullOrWhiteSpace(entry.Deputy.Email))
									{
										if (!AddCalendarEntryToPrivateDeputyFolder(service, entry, _lang, job, skipCheck))
											succesfullySynchronized = false;
									}
									else if (!entry.Deputy.EmailIstLeer)
									{
										logStr = " E-Mail adress for deputy " + entry.Deputy.UserFullName + " is empty.";
										AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);
										succesfullySynchronized = false;
									}
								}
							}
						}
						catch (Exception ex)
						{
							logStr = "Deputy personal calendar for " + entry.Deputy.UserFullName + " sync error and skip.";
							AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
							leiterList = new List<AbsenceUser>();
							succesfullySynchronized = false;
						}

						//3. Public calendar for Workers room
						try
						{
							// Completed entries always qualify and pending ones only with
							// ownInPublic, in both cases subject to the user's
							// ExchangeSyncOwnInPublic check below.
							if (SyncPublic && (entry.IsCompleted || (ownInPublic && entry.IsPending)))
							{
								if (Facade.Instance.ExchangeSyncOwnInPublic(entry.User.ID))
								{
									// The org unit's ExchangeCalendar names the target public
									// folder. When it is blank the step is logged and the entry
									// stays unsynced.
									if (!string.IsNullOrWhiteSpace(entry.User.OrgUnit.ExchangeCalendar))
									{
										if (!AddCalendarEntryToPublicFolder(service, entry, _lang, job, skipCheck))
											succesfullySynchronized = false;
									}
									else
									{
										logStr = " Public folder for " + entry.User.UserFullName + " is empty.";
										AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);
										succesfullySynchronized = false;
									}
								}
							}
						}
						catch (Exception ex)
						{
							logStr = "Offentliche Kalender for " + entry.User.UserFullName + " sync error and skip.";
							AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
							leiterList = new List<AbsenceUser>();
							succesfullySynchronized = false;
						}

						// 4. Workers deputy to Public calendar
						try
						{
							// Needs both the deputy room-folder setting and the public-folder
							// setting; pending entries additionally need doSyncDeputyPublic.
							if (doSyncPublic && (entry.IsCompleted || (doSyncDeputyPublic && entry.IsPending)))
							{
								if (!AddCalendarEntryDeputyToPublicFolder(service, entry, _lang, job, skipCheck))
									succesfullySynchronized = false;
							}
						}
						catch (Exception ex)
						{
							logStr = "Deputy public calendar for " + entry.User.UserFullName + " sync error and skip.";
							AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
							leiterList = new List<AbsenceUser>();
							succesfullySynchronized = false;
						}

						// 5 Worker in TeamLeaders personal and Deputy calendar 
						try
						{
							if (syncTeamLeader)
							{
								// The order of leiterList matters for firstTeamLeader: the break
								// at the end of the body means only the first processed leader
								// receives the entry. With sameUnit, leaders from other org units
								// are skipped and every remaining leader is processed.
								foreach (AbsenceUser teamLeader in leiterList)
								{
									if (syncTL == TeamLeaderOptions.sameUnit && teamLeader.OrgUnit.ID != entry.User.OrgUnit.ID)
										continue;
									if (!string.IsNullOrWhiteSpace(teamLeader.Email))
									{
										// The absent user is never written to their own calendar
										// as their own leader. The
										// UserHasMembersInPersonalcalendarSync check runs per
										// leader but always with the absent user's ID.
										if (teamLeader.ID != entry.User.ID && Facade.Instance.UserHasMembersInPersonalcalendarSync(entry.User.ID))
										{
											if (!AddCalendarEntryToLeiterFolder(service, entry, teamLeader, _lang, job, skipCheck))
												succesfullySynchronized = false;
										}
									}
									else if (!teamLeader.EmailIstLeer)
									{
										logStr = " E-Mail adress for " + teamLeader.UserFullName + " is empty.";
										AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);
										succesfullySynchronized = false;
									}
									if (syncTL == TeamLeaderOptions.firstTeamLeader)
										break;
								}
							}
						}
						catch (Exception ex)
						{
							logStr = $"Team Leader sync error and skip: CalendarEntryId({entry.ID}); {entry.User.UserFullName}; {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}";
							AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
							leiterList = new List<AbsenceUser>();
							succesfullySynchronized = false;
						}
					}
					else if (entry.IsDeleted)
					{
						// The deletion branch removes the entry from every target it could have
						// been written to. Unlike the add branch, the steps here have no outer
						// per-step try, so an exception thrown outside the inner try blocks
						// reaches the outer catch and ends the whole run with false.
						logStr = $"{entry.Type.AbsName}; CalendarEntryId({entry.ID}), delete if necessary, started";
						AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);

						// 1. Personal calendar for Worker
						if (!string.IsNullOrWhiteSpace(entry.User.Email))
						{
							// The delete is also run when the user has no personal-calendar sync,
							// in the else below. In that case its result is ignored and any
							// exception is not caught here.
							if (Facade.Instance.UserHasPersonalcalendarSync(entry.User.ID))
							{
								try
								{
									if (!DeleteCalendarEntryToPrivateFolder(service, entry, job, skipCheck))
										succesfullySynchronized = false;
								}
								catch (Exception ex)
								{
									logStr = $"Delete CalendarEntry from PrivateFolder error and skip: CalendarEntryId({entry.ID}); {entry.User.UserFullName}; {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}";
									AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
									succesfullySynchronized = false;
								}
							}
							else
								DeleteCalendarEntryToPrivateFolder(service, entry, job, skipCheck);											
						}
						else if (!entry.User.EmailIstLeer)
						{
							logStr = " E-Mail adress for " + entry.User.UserFullName + " is empty.";
							AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);
							succesfullySynchronized = false;
						}

						// 2. Personal Deputy calendar for worker
						if (entry.Deputy != null && entry.Deputy.ID > 0 && !string.IsNullOrWhiteSpace(entry.Deputy.Email))
						{
							// Same pattern for the deputy: the delete runs either way, and its
							// result counts only when the deputy has personal-calendar sync.
							if (Facade.Instance.UserHasPersonalcalendarSync(entry.Deputy.ID))
							{
								try
								{
									if (!DeleteCalendarEntryToPrivateFolderDeputy(service, entry, job, skipCheck))
										succesfullySynchronized = false;
								}
								catch (Exception ex)
								{
									logStr = $"Delete CalendarEntry from Deputy PrivateFolder error and skip: CalendarEntryId({entry.ID}); {entry.Deputy.UserFullName}; {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}";
									AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
									succesfullySynchronized = false;
								}
							}
							else
								DeleteCalendarEntryToPrivateFolderDeputy(service, entry, job, skipCheck);
						}

						// 3. Public calendar for worker room
						if (SyncPublic)
						{
							// The public-folder delete is tried whenever a folder name exists,
							// regardless of ExchangeSyncOwnInPublic. That setting only decides
							// whether a missing folder name counts as a failure.
							if (!string.IsNullOrWhiteSpace(entry.User.OrgUnit.ExchangeCalendar))
							{
								try
								{
									if (!DeleteCalendarEntryToPublicFolder(service, entry, job, skipCheck))
										succesfullySynchronized = false;
								}
								catch (Exception ex)
								{
									logStr = $"Delete CalendarEntry from PublicFolder error and skip: CalendarEntryId({entry.ID}); {entry.User.UserFullName}; {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}";
									AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
									succesfullySynchronized = false;
								}
							}
							else if (Facade.Instance.ExchangeSyncOwnInPublic(entry.User.ID))
							{
								logStr = " Public folder for " + entry.User.UserFullName + " is empty.";
								AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);
								succesfullySynchronized = false;
							}
						}


						// 4. Workers deputy to Public calendar
						if (doSyncPublic)
						{
							// The deputy public-folder delete depends only on doSyncPublic, not on
							// the entry's status.
							try
							{
								if (!DeleteCalendarEntryDeputyToPublicFolder(service, entry, job, skipCheck))
									succesfullySynchronized = false;
							}
							catch (Exception ex)
							{
								logStr = $"Delete CalendarEntry from Deputy PublicFolder error and skip: CalendarEntryId({entry.ID}); {entry.User.UserFullName}; {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}";
								AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
								succesfullySynchronized = false;
							}
						}


						// 5 Worker in TeamLeaders personal and Deputy calendar 
						if (syncTeamLeader)
						{
							// Leaders are selected with the same rules as in step 5 of the add
							// branch: skipped by unit for sameUnit, and only the first one for
							// firstTeamLeader.
							foreach (AbsenceUser teamLeader in leiterList)
							{
								if (syncTL == TeamLeaderOptions.sameUnit && teamLeader.OrgUnit.ID != entry.User.OrgUnit.ID)
									continue;
								if (!string.IsNullOrWhiteSpace(teamLeader.Email))
								{
									if (teamLeader.ID != entry.User.ID)
										if (Facade.Instance.UserHasMembersInPersonalcalendarSync(entry.User.ID))
										{
											try
											{
												if (!DeleteCalendarEntryToLeiterFolder(service, entry, teamLeader, job, skipCheck))
													succesfullySynchronized = false;
											}
											catch (Exception ex)
											{
												logStr = $"Delete CalendarEntry from LeiterFolder error and skip: CalendarEntryId({entry.ID}); {entry.User.UserFullName}; {entry.Type.AbsName}; {entry.EntryStart.ToShortDateString()} - {entry.EntryEnd.ToShortDateString()}";
												AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr + ", Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
												succesfullySynchronized = false;
											}
										}
								}
								else if (!teamLeader.EmailIstLeer)
								{
									logStr = " E-Mail adress for " + teamLeader.UserFullName + " is empty";
									AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": " + logStr, "", job.JobIdForLog, skipCheck);
									succesfullySynchronized = false;
								}
								if (syncTL == TeamLeaderOptions.firstTeamLeader)
									break;
							}
						}
					}
					else
					{
						// Entries that reach here are neither addable nor deleted; they are logged
						// and left unmarked.
						AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, $"{service.HostName}: Error in caList for CalendarEntryId({ entry.ID})", "", job.JobIdForLog, skipCheck);
						succesfullySynchronized = false;
					}

					if (succesfullySynchronized)
					{
						// The entry is marked only after every step succeeded; an entry with any
						// failed step stays unmarked.
						Facade.Instance.SetCalendarEntrySyncStatus(entry, true, true);
					}
				}
			}
			#region catch
			catch (Exception ex)
			{
				// A failure here stops processing of the remaining entries; entries already marked
				// stay marked.
				AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": Calendar entries synchronize Error(b), stopped, Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog, skipCheck);
				return false;
			} 
			#endregion
			// dbList.Count is always positive here because an empty list returned earlier, so the
			// End message is logged for every run that gets this far.
			if (dbList.Count > 0)
			{
				AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, (ulong)service.syncServiceId, (int)EvroLorSyncJobs.service_start, service.HostName + ": Calendar entries synchronize, End", "", job.JobIdForLog, skipCheck);
			}
			return true;
		}

		/// <summary>
		/// Sends the entry to each connection that is not stopped and merges the two nullable
		/// results. Any true wins; otherwise any false means failure; two nulls, as when both
		/// connections are stopped, count as success. Examples: (false, true) gives true, (null,
		/// false) gives false, (null, null) gives true. The wrappers below use the same merge.
		/// </summary>
		private bool AddCalendarEntryToPrivateFolder(SyncService service, CalendarEntry calendarEntry, string lang, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.AddCalendarEntryToPrivateFolder_ExchangeService(service, calendarEntry, lang, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.AddCalendarEntryToPrivateFolder_ExchangeService(service, calendarEntry, lang, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Deputy's personal calendar, with the same two-connection merge.
		/// </summary>
		private bool AddCalendarEntryToPrivateDeputyFolder(SyncService service, CalendarEntry calendarEntry, string lang, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.AddCalendarEntryToPrivateDeputyFolder_ExchangeService(service, calendarEntry, lang, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.AddCalendarEntryToPrivateDeputyFolder_ExchangeService(service, calendarEntry, lang, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Public folder of the worker's org unit, with the same two-connection merge.
		/// </summary>
		private bool AddCalendarEntryToPublicFolder(SyncService service, CalendarEntry calendarEntry, string lang, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.AddCalendarEntryToPublicFolder_ExchangeService(service, calendarEntry, lang, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.AddCalendarEntryToPublicFolder_ExchangeService(service, calendarEntry, lang, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Deputy entry in the public folder, with the same two-connection merge.
		/// </summary>
		private bool AddCalendarEntryDeputyToPublicFolder(SyncService service, CalendarEntry calendarEntry, string lang, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.AddCalendarEntryDeputyToPublicFolder_ExchangeService(service, calendarEntry, lang, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.AddCalendarEntryDeputyToPublicFolder_ExchangeService(service, calendarEntry, lang, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Calendar of one team leader, passed in as leiter, with the same two-connection merge.
		/// </summary>
		private bool AddCalendarEntryToLeiterFolder(SyncService service, CalendarEntry calendarEntry, AbsenceUser leiter, string lang, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.AddCalendarEntryToLeiterFolder_ExchangeService(service, calendarEntry, leiter, lang, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.AddCalendarEntryToLeiterFolder_ExchangeService(service, calendarEntry, leiter, lang, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Removal counterpart of AddCalendarEntryToPrivateFolder; a stopped connection is skipped,
		/// so with both stopped nothing is removed and the call still returns true.
		/// </summary>
		private bool DeleteCalendarEntryToPrivateFolder(SyncService service, CalendarEntry calendarEntry, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.DeleteCalendarEntryToPrivateFolder_ExchangeService(service, calendarEntry, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.DeleteCalendarEntryToPrivateFolder_ExchangeService(service, calendarEntry, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Removal from the deputy's personal calendar, with the same merge.
		/// </summary>
		private bool DeleteCalendarEntryToPrivateFolderDeputy(SyncService service, CalendarEntry calendarEntry, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.DeleteCalendarEntryToPrivateFolderDeputy_ExchangeService(service, calendarEntry, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.DeleteCalendarEntryToPrivateFolderDeputy_ExchangeService(service, calendarEntry, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Removal from the public folder, with the same merge.
		/// </summary>
		private bool DeleteCalendarEntryToPublicFolder(SyncService service, CalendarEntry calendarEntry, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.DeleteCalendarEntryToPublicFolder_ExchangeService(service, calendarEntry, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.DeleteCalendarEntryToPublicFolder_ExchangeService(service, calendarEntry, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Removal of the deputy entry from the public folder, with the same merge.
		/// </summary>
		private bool DeleteCalendarEntryDeputyToPublicFolder(SyncService service, CalendarEntry calendarEntry, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.DeleteCalendarEntryDeputyToPublicFolder_ExchangeService(service, calendarEntry, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.DeleteCalendarEntryDeputyToPublicFolder_ExchangeService(service, calendarEntry, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}
		/// <summary>
		/// Removal from one team leader's calendar, with the same merge.
		/// </summary>
		private bool DeleteCalendarEntryToLeiterFolder(SyncService service, CalendarEntry calendarEntry, AbsenceUser leiter, SyncServiceJob job, bool skipCheck)
		{
			bool? retValue_1 = null, retValue_2 = null;
			if (!ewsService_1.isStopped)
				retValue_1 = ewsService_1.DeleteCalendarEntryToLeiterFolder_ExchangeService(service, calendarEntry, leiter, "EWS No1", job, skipCheck);
			if (!ewsService_2.isStopped)
				retValue_2 = ewsService_2.DeleteCalendarEntryToLeiterFolder_ExchangeService(service, calendarEntry, leiter, "EWS No2", job, skipCheck);
			if (retValue_1 == true || retValue_2 == true)
				return true;
			return ((retValue_1 == null) && (retValue_2 == null));
		}


		/// <summary>
		/// Entry point for out-of-office jobs. When the feature is switched off it returns null
		/// without touching the connections. Otherwise it reconfigures both connections and the day
		/// boundaries, then dispatches on ContextTyp: 1 runs the pass for all users, 2 handles
		/// job.User only, and 3 runs the pass for all users with skipCheck. Any other ContextTyp
		/// returns false without doing any work.
		/// </summary>
		public static bool? OutOfOfficeStart(SyncService service, SyncServiceJob job, bool skipCheck)
		{
			// Reloaded here as well, because this path does not go through EWSJobStart.
			syncSettings_EWS = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.exchangeSettings);
			if (!syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeOutOfOfficeActivation))
			{
				if (job.ContextTyp == 3)
					AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, "Out Of Office is disabled", "", 0, skipCheck);
				return null;
			}
			UpdateExchangeService(service, job);
			LoadDaySettings();
			bool? retValue = false;
			switch (job.ContextTyp)
			{
				case 1:
					retValue = instance.OOFForAll(service, job, false);
					break;
				case 2:
					retValue = instance.OOFForOneMitarbeiter(service, job);
					break;
				case 3:
					retValue = instance.OOFForAll(service, job, true);
					break;
			}
			return retValue;
		}

		/// <summary>
		/// Only delegates to Facade; no state of this class is involved.
		/// </summary>
		public static void AddOutOfOfficeDayJob()
		{
			Facade.Instance.AddOutOfOfficeDayJob();
		}

		/// <summary>
		/// Reconfigures connection 1 only when it is activated and either its update flag is set
		/// (true when the setting is missing) or the connection is currently stopped. The flag is
		/// saved back as false even when configuration failed; the failure sets isStopped instead,
		/// and that alone makes the next job try again. Deactivation only sets isStopped and leaves
		/// the existing ExchangeService object in place.
		/// </summary>
		private void SetEWS_1(SyncService service, SyncServiceJob job)
		{
			bool ews_1_activated = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_1_Activation);
			bool settings_changed = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_1_Update, true);

			if (ews_1_activated)
			{
				if (settings_changed || ewsService_1.isStopped)
				{
					// Cleared before the attempt so the wrappers use this connection, unless the
					// catch below stops it again.
					ewsService_1.isStopped = false;
					try
					{
						// Graph mode only configures GraphHelper; the ExchangeService fields keep
						// whatever they held before.
						if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_1_UseMicrosoftGraphApi, false))
						{
							GraphHelper.SetGraphHelper(syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_1_ClientId),
								syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_1_TenantId),
								cryptor.Decrypt(syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_1_ClientSecret)));
						}
						else
						{
							// Stored as the integer value of ExchangeVersion, with
							// Exchange2007_SP1 as the default.
							WebServicesData.ExchangeVersion exchangeVersion = (WebServicesData.ExchangeVersion)syncSettings_EWS.ToInt(SyncSettingsEnum.exchangeService_1_ServerVersion, (int)WebServicesData.ExchangeVersion.Exchange2007_SP1);
							string domain = syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_1_Domain);
							string userPassWordDecrypted = cryptor.Decrypt(syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_1_Password));
							string exServer = syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_1_ServerIP);
							string ewsUserName = syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_1_UserName);

							// A new ExchangeService is created only when none exists or the
							// version changed, because RequestedServerVersion is fixed when the
							// object is constructed.
							if (ewsService_1.exchangeService == null || ewsService_1.exchangeService.RequestedServerVersion != exchangeVersion)
							{
								ewsService_1.exchangeService = new WebServicesData.ExchangeService(exchangeVersion);
							}
							// ServicePointManager.SecurityProtocol is process-wide, so this
							// setting also applies to every other HTTPS call the process makes.
							ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
							ewsService_1.exchangeService.UseDefaultCredentials = true;
							if (!string.IsNullOrWhiteSpace(ewsUserName))
							{
								ewsService_1.exchangeService.Credentials = new NetworkCredential(domain, userPassWordDecrypted, ewsUserName);
							}
							else
							{
								ewsService_1.exchangeService.Credentials = new NetworkCredential(domain, userPassWordDecrypted);
							}

							// Without a server address, Autodiscover is started with the domain
							// setting and follows only redirects accepted by
							// RedirectionUrlValidationCallback. Otherwise the URL is built from
							// ewsProtocol, exServer and ewsPath.
							if (string.IsNullOrWhiteSpace(exServer))
							{
								ewsService_1.exchangeService.AutodiscoverUrl(domain, delegate (string redirectionUrl)
								{
									return RedirectionUrlValidationCallback(redirectionUrl);
								});
							}
							else
							{
								Uri ewsUrl = new Uri($"{ewsProtocol}://{exServer}{ewsPath}");
								ewsService_1.exchangeService.Url = ewsUrl;
							}
						}
					}
					#region catch
					catch (Exception ex)
					{
						// Logged under the job's own type rather than service_start. The
						// connection stays stopped until a later job reconfigures it.
						AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, 0, (int)job.JobTyp, service.HostName + ": EWS No1, Error, Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog);
						ewsService_1.isStopped = true;
					} 
					#endregion

					// Resets the update flag so that unchanged settings do not trigger a rebuild
					// on every job.
					SyncSetting setting = new SyncSetting(SyncSettingsTyp.exchangeSettings, 0, SyncSettingsEnum.exchangeService_1_Update.ToString(), false.ToString());
					Facade.Instance.SaveSyncServiceSetting(setting);
				}
			}
			else
			{
				if (!ews_1_activated)
					ewsService_1.isStopped = true;
			}
		}
		/// <summary>
		/// Same logic as SetEWS_1, applied to the second connection with the exchangeService_2_*
		/// settings.
		/// </summary>
		private void SetEWS_2(SyncService service, SyncServiceJob job)
		{
			bool ews_2_activated = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_2_Activation);
			bool settings_changed = syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_2_Update, true);
			if (ews_2_activated)
			{
				if (settings_changed || ewsService_2.isStopped)
				{
					ewsService_2.isStopped = false;
					try
					{
						if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_2_UseMicrosoftGraphApi, false))
						{
							GraphHelper.SetGraphHelper(syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_2_ClientId),
								syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_2_TenantId),
								cryptor.Decrypt(syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_2_ClientSecret)));
						}
						else
						{
							WebServicesData.ExchangeVersion exchangeVersion = (WebServicesData.ExchangeVersion)syncSettings_EWS.ToInt(SyncSettingsEnum.exchangeService_2_ServerVersion, (int)WebServicesData.ExchangeVersion.Exchange2007_SP1);
							string domain = syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_2_Domain);
							string userPassWordDecrypted = cryptor.Decrypt(syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_2_Password));
							string exServer = syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_2_ServerIP);
							string ewsUserName = syncSettings_EWS.ToMyString(SyncSettingsEnum.exchangeService_2_UserName);

							if (ewsService_2.exchangeService == null || ewsService_2.exchangeService.RequestedServerVersion != exchangeVersion)
							{
								ewsService_2.exchangeService = new WebServicesData.ExchangeService(exchangeVersion);
							}
							ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
							ewsService_2.exchangeService.UseDefaultCredentials = true;
							if (!string.IsNullOrWhiteSpace(ewsUserName))
							{
								ewsService_2.exchangeService.Credentials = new NetworkCredential(domain, userPassWordDecrypted, ewsUserName);
							}
							else
							{
								ewsService_2.exchangeService.Credentials = new NetworkCredential(domain, userPassWordDecrypted);
							}
							if (string.IsNullOrWhiteSpace(exServer))
							{
								ewsService_2.exchangeService.AutodiscoverUrl(domain, delegate (string redirectionUrl)
								{
									return RedirectionUrlValidationCallback(redirectionUrl);
								});
							}
							else
							{
								ewsService_2.exchangeService.Url = new Uri($"{ewsProtocol}://{exServer}{ewsPath}");
							}
						}
					}

					#region catch
					catch (Exception ex)
					{
						AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, 0, (int)job.JobTyp, service.HostName + ": EWS No2, Error, Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog);
						ewsService_2.isStopped = true;
					} 
					#endregion

					SyncSetting setting = new SyncSetting(SyncSettingsTyp.exchangeSettings, 0, SyncSettingsEnum.exchangeService_2_Update.ToString(), false.ToString());
					Facade.Instance.SaveSyncServiceSetting(setting);
				}
			}
			else
			{
				if (!ews_2_activated)
					ewsService_2.isStopped = true;
			}
		}

		/// <summary>
		/// Accepts an Autodiscover redirect only when its scheme is https, so an http redirect
		/// returns false and is not followed. A malformed URL makes the Uri constructor throw.
		/// </summary>
		private static bool RedirectionUrlValidationCallback(string redirectionUrl)
		{
			bool result = false;

			Uri redirectionUri = new Uri(redirectionUrl);

			// Validate the contents of the redirection URL. In this simple validation
			// callback, the redirection URL is considered valid if it is using HTTPS
			// to encrypt the authentication credentials. 
			if (redirectionUri.Scheme == "https")
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Sets or clears the automatic reply of job.User for today. Today's entries that pass
		/// EntryHasOutOfOffice are sorted by start and then by EntryDayTime descending. The first
		/// non-deleted entry with a next presence time that has not already passed is sent to each
		/// activated connection and ends the loop; if none is used, the reply is cleared for a user
		/// who is still employed and visible. The try always ends by setting the result to true, so
		/// false is returned only when an exception was caught.
		/// </summary>
		private bool? OOFForOneMitarbeiter(SyncService service, SyncServiceJob job)
		{
			bool? retValue = false;
			AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Out of Office für " + job.User.UserFullName + ", Start", "", job.JobIdForLog);

			try
			{
				// Update OOF for user if changed
				DateTime startDateTimeLocal = DateTime.Now.Date;
				DateTime sendDateTime, toDateTime, fromDateTime;
				bool oofSet = false;
				bool entryExpired = false;

				fromDateTime = startDateTimeLocal.Date;
				toDateTime = startDateTimeLocal.Date;

				// from and to are both today's date, so only entries covering today are loaded.
				List<CalendarEntry> entryList = Facade.Instance.GetCalendarEntriesOfUser(job.User.ID, fromDateTime, toDateTime, true, true, false).FindAll(delegate (CalendarEntry e) { return (EntryHasOutOfOffice(e)); });
				entryList = entryList.OrderBy(e => e.EntryStart).ThenByDescending(delegate (CalendarEntry e) { return (e.EntryDayTime); }).ToList();
				if (entryList.Count > 0)
				{
					DateTime OOOEndDate;
					foreach (CalendarEntry entry in entryList)
					{
						if (entry.IsDeleted)
							continue;
						// Reset for each entry; GetNextUserOOFPresenceTime overwrites it with the
						// end of the absence.
						OOOEndDate = DateTime.Now.Date;
						string entryDayTime = entry.GetEntryDayTime(startDateTimeLocal);
						// Only a morning-only entry starts the presence search today; afternoon
						// and full-day entries start it tomorrow. For example, a morning-only
						// absence today for which status 2 is found today gives today plus
						// morningTo (12:00 by default) as both the end and the next presence.
						if (entryDayTime == "MORNING")
						{
							sendDateTime = startDateTimeLocal.Date;
						}
						else if (entryDayTime == "AFTERNOON")
						{
							sendDateTime = startDateTimeLocal.Date.AddDays(1);
						}
						else
						{
							sendDateTime = startDateTimeLocal.Date.AddDays(1);
						}
						// OOOEndDate, passed by ref, receives the end of the absence. A null key
						// means no presence day was found, and the loop moves on to the next
						// entry.
						KeyValuePair<DateTime?, DateTime?> nextPresenceTime = GetNextUserOOFPresenceTime(entry.User, sendDateTime, ref OOOEndDate);
						if (nextPresenceTime.Key != null)
						{
							OOFEntry oof = new OOFEntry();
							DateTime OOOFrom;
							// OOOFrom is when the reply starts today: at morningTo if today is the
							// entry's first day and that day starts in the afternoon, otherwise at
							// midnight.
							if (DateTimeUtil.IsYearMonthDaySame(DateTime.Now.Date, entry.EntryStart) && entry.IsFirstDayAfternoon())
							{
								OOOFrom = DateTime.Now.Date.Add(morningTo);
							}
							else
							{
								OOOFrom = DateTime.Now.Date;
							}
							// TimeStart is the absence start shown in the reply. It is shifted to
							// morningTo for an afternoon start and does not depend on today.
							if (entry.IsFirstDayAfternoon())
							{
								oof.TimeStart = entry.EntryStart.Date.Add(morningTo);
							}
							else
							{
								oof.TimeStart = entry.EntryStart.Date;
							}
							oof.TimeEnd = nextPresenceTime.Key.Value;
							oof.NextPresenceTime = nextPresenceTime.Value.Value;
							oof.calendarEntry = entry;
							// An end already in the past skips the entry. For example, status 1
							// found for today gives an end of today 00:00, which is before now, so
							// the next entry is tried.
							if (OOOEndDate < DateTime.Now)
							{
								entryExpired = true;
								continue;
							}

							// Only the activation settings are checked here, not isStopped.
							if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_1_Activation))
								retValue = ewsService_1.SetOutOfOffice(service, oof, OOOFrom, OOOEndDate, job, "EWS No1", false);
							// Merging with connection 2: a true makes the result true unless
							// connection 1 returned false, a false makes it false, and a null
							// keeps connection 1's result.
							if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_2_Activation))
							{
								bool? retValue_2 = ewsService_2.SetOutOfOffice(service, oof, OOOFrom, OOOEndDate, job, "EWS No2", false);
								if (retValue_2 == true)
								{
									if (retValue != false)
										retValue = true;
								}
								else
								{
									if (retValue_2 != null)
										retValue = false;
								}
							}
							// Once an entry is used, the loop stops and the clearing block below
							// is skipped.
							oofSet = true;
							break;
						}
					}
				}
				else
				{
					AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Out of Office, " + job.User.UserFullName + " - Es wurden keine Einträge für heute gefunden.", "", job.JobIdForLog);
				}

				if (!oofSet)
				{
					// The reply is cleared only for users who are not yet retired and are still
					// visible.
					if (job.User.RetirementDate >= DateTime.Now && job.User.AppVisible)
					{
						if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_1_Activation))
							ewsService_1.UnSetOutOfOffice(service, job.User, job, "EWS No1", false);
						if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_2_Activation))
							ewsService_2.UnSetOutOfOffice(service, job.User, job, "EWS No2", false);
					}
					// The log tells apart entries that were found but had expired and entries that
					// produced no presence time.
					if (entryList.Count > 0)
					{
						if (entryExpired)
							AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Out of Office, " + job.User.UserFullName + " - Eintrag ist abgelaufen.", "", job.JobIdForLog);
						else
							AppLogManager.AddLog(LogErrorTyp.verbose, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Out of Office, " + job.User.UserFullName + " - Es wurden keine Einträge mit Out of Office für heute gefunden.", "", job.JobIdForLog);
					}
				}
				retValue = true;
			}
			#region catch
			catch (Exception ex)
			{
				AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Out of Office Error (" + job.User.UserFullName + "), Windows Message: " + ex.Message, ex.StackTrace, job.JobIdForLog);
			} 
			#endregion
			AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Out of Office für " + job.User.UserFullName + ", End", "", job.JobIdForLog);
			return retValue;
		}

		/// <summary>
		/// Pass over all active users, run daily or immediately. The first loop sets a reply from
		/// the first usable entry of each user, and the second clears the reply of every remaining
		/// employed, visible user. A failure for one user is logged only while retValue is still
		/// true, so only the first is logged in detail; each failure sets the result to false, and
		/// processing continues with the next user.
		/// </summary>
		private bool OOFForAll(SyncService service, SyncServiceJob job, bool skipCheck)
		{
			bool retValue = true;
			if (job.ContextTyp == 3)
				AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Sofort Arbeit von Out of Office,  Start", "", job.JobIdForLog, skipCheck);
			else
				AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Tägliche Arbeit von Out of Office,  Start", "", job.JobIdForLog, skipCheck);
			// trace collects step letters and is reset for each entry and each user, so an error
			// message shows how far that item got; for example, "3.X(57),f,g,h," failed after the
			// presence lookup.
			String trace = ",";
			try
			{
				DateTime startDateTimeLocal = DateTime.Now.Date;
				DateTime sendDateTime, toDateTime, fromDateTime;

				List<AbsenceUser> userList = Facade.Instance.GetUserList((int)ShowUsersFilter.AllUsersWOInactiveUsers);
				trace += "a,";
				fromDateTime = startDateTimeLocal.Date;
				toDateTime = startDateTimeLocal.Date;
				trace += "b,";
				// Loads the entries of all listed users for today only.
				CalendarEntryList dbList = Facade.Instance.GetCalendarEntriesOfUsers(userList, fromDateTime, toDateTime, false, true, true, false);
				trace += "c,";
				List<CalendarEntry> entryList = dbList.FindAll(delegate (CalendarEntry e) { return (EntryHasOutOfOffice(e)); });
				trace += "d,";
				entryList = entryList.OrderBy(e => e.EntryStart).ThenByDescending(delegate (CalendarEntry e) { return (e.EntryDayTime); }).ToList();
				trace += "e,";
				// Users whose entry has been handled. Later entries of the same user are skipped,
				// so the sort order decides which entry sets the reply.
				List<User> userHasOOF = new List<User>();
				DateTime OOOEndDate;
				int loopCount = 1;
				foreach (CalendarEntry entry in entryList)
				{
					trace = loopCount + "." + entry.Type.AbsName + "(" + entry.ID + "),";
					if (!userHasOOF.Exists(delegate (User m) { return (m.ID == entry.User.ID); }))
					{
						trace += "f,";
						try
						{
							OOOEndDate = DateTime.Now.Date;
							string entryDayTime = entry.GetEntryDayTime(startDateTimeLocal);
							trace += "g,";
							if (entryDayTime == "MORNING")
							{
								sendDateTime = startDateTimeLocal.Date;
							}
							else if (entryDayTime == "AFTERNOON")
							{
								sendDateTime = startDateTimeLocal.Date.AddDays(1);
							}
							else
							{
								sendDateTime = startDateTimeLocal.Date.AddDays(1);
							}
							KeyValuePair<DateTime?, DateTime?> nextPresenceTime = GetNextUserOOFPresenceTime(entry.User, sendDateTime, ref OOOEndDate);
							trace += "h,";
							// A user with no presence time found is still added, so the second
							// loop does not clear that user's reply.
							if (nextPresenceTime.Key == null)
							{
								userHasOOF.Add(entry.User);
								continue;
							}
							OOFEntry oof = new OOFEntry();
							DateTime OOOFrom;

							if (DateTimeUtil.IsYearMonthDaySame(DateTime.Now.Date, entry.EntryStart) && entry.IsFirstDayAfternoon())
							{
								OOOFrom = DateTime.Now.Date.Add(morningTo);
							}
							else
							{
								OOOFrom = DateTime.Now.Date;
							}
							trace += "i,";
							if (entry.IsFirstDayAfternoon())
							{
								oof.TimeStart = entry.EntryStart.Date.Add(morningTo);
							}
							else
							{
								oof.TimeStart = entry.EntryStart.Date;
							}
							trace += "j,";
							oof.TimeEnd = nextPresenceTime.Key.Value;
							oof.NextPresenceTime = nextPresenceTime.Value.Value;
							oof.calendarEntry = entry;
							// An expired entry continues without adding the user, so a later entry
							// of the same user can still set the reply; if none does, the second
							// loop clears it. Like the continue above, it also skips loopCount++,
							// so trace numbers can repeat.
							if (OOOEndDate < DateTime.Now)
								continue;
							// The results of SetOutOfOffice are not checked; only exceptions
							// affect retValue.
							if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_1_Activation))
							{
								ewsService_1.SetOutOfOffice(service, oof, OOOFrom, OOOEndDate, job, "EWS No1", skipCheck);
								trace += "k1,";
							}
							if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_2_Activation))
							{
								ewsService_2.SetOutOfOffice(service, oof, OOOFrom, OOOEndDate, job, "EWS No2", skipCheck);
								trace += "k2,";
							}
						}
						#region catch
						catch (Exception ex)
						{
							if (retValue)
							{
								string txt = service.HostName + ": Out of Office Error at " + entry.User.UserFullName + "; Trace: " + trace + "; Windows Message: " + ex.Message;
								AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, txt, ex.StackTrace, job.JobIdForLog, skipCheck);
							}
							retValue = false;
						} 
						#endregion
						// Reached after success or after a caught exception, so a failing user is
						// not tried again with another entry.
						userHasOOF.Add(entry.User);
					}
					loopCount++;
				}

				loopCount = 1;
				foreach (AbsenceUser user in userList)
				{
					trace = loopCount + "." + user.UserFullName + ",";
					if (!userHasOOF.Exists(delegate (User m) { return (m.ID == user.ID); }))
					{
						try
						{
							// Retired or hidden users are skipped; the continue leaves the try
							// normally.
							if (user.RetirementDate < DateTime.Now || !user.AppVisible)
								continue;
							{
								trace += "l,";
								if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_1_Activation))
								{
									ewsService_1.UnSetOutOfOffice(service, user, job, "EWS No1", skipCheck);
									trace += "m1,";
								}
								if (syncSettings_EWS.ToBool(SyncSettingsEnum.exchangeService_2_Activation))
								{
									ewsService_2.UnSetOutOfOffice(service, user, job, "EWS No2", skipCheck);
									trace += "m2,";
								}
							}
						}
						#region catch
						catch (Exception ex)
						{
							if (retValue)
							{
								string txt = $"{service.HostName}: Out of Office Error at {user} (UnSetOutOfOffice); Trace:{trace}; Windows Message: {ex.Message}";
								AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, txt, ex.StackTrace, job.JobIdForLog, skipCheck);
							}
							retValue = false;
						} 
						#endregion
					}
					loopCount++;
				}
			}
			#region catch
			catch (Exception ex)
			{
				string txt = service.HostName + ": Out of Office Error; Trace:" + trace + "; Windows Message: " + ex.Message;
				AppLogManager.AddLog(LogErrorTyp.error, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, txt, ex.StackTrace, job.JobIdForLog);
				retValue = false;
			} 
			#endregion

			if (job.ContextTyp == 3)
				AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Sofort Arbeit von Out of Office,  End", "", job.JobIdForLog, skipCheck);
			else
				AppLogManager.AddLog(LogErrorTyp.information, LogAppModul.SyncService, 0, (int)EvroLorSyncJobs.postman_ooo, service.HostName + ": Tägliche Arbeit von Out of Office,  End", "", job.JobIdForLog, skipCheck);
			return retValue;
		}

		/// <summary>
		/// Filter for entries that may drive an automatic reply: status APPROVAL or
		/// CANCELAPPLICATION, a type with OutOfOfficeMail, and a visible user not retired before
		/// today.
		/// </summary>
		private static bool EntryHasOutOfOffice(CalendarEntry entry)
		{
			if (entry.ActualStatus != absenceStates.APPROVAL && entry.ActualStatus != absenceStates.CANCELAPPLICATION)
				return false;
			if (!entry.Type.OutOfOfficeMail)
				return false;
			if (!entry.User.AppVisible || entry.User.RetirementDate < DateTime.Now.Date)
				return false;
			return true;
		}

		/// <summary>
		/// Walks day by day from lauftag up to the user's retirement date, asking
		/// UserOOFPresenteTime about each day. Status 0 or any unknown value moves to the next day,
		/// and the first day with status 1, 2 or 3 ends the walk. For 1 and 3 the key is the
		/// previous day, the value is that day at morningFrom, and ooOEndDate is that day at
		/// midnight; for 2 all three are that day at morningTo. A day without employment, or
		/// passing retirement, returns (null, null) and leaves ooOEndDate unchanged.
		/// </summary>
		public static KeyValuePair<DateTime?, DateTime?> GetNextUserOOFPresenceTime(AbsenceUser usr, DateTime lauftag, ref DateTime ooOEndDate)
		{
			// The time part is dropped so that the Add calls below give exact times of that day.
			lauftag = lauftag.Date;
			while (lauftag <= usr.RetirementDate.Date)
			{
				if (!usr.CheckEmployment(lauftag))
					return new KeyValuePair<DateTime?, DateTime?>(null, null);
				int oof_Status = Facade.Instance.UserOOFPresenteTime(usr, lauftag);
				switch (oof_Status)
				{
					case 1:
						ooOEndDate = lauftag;
						// Example with the default 08:00: status 1 found on day D+2 gives key D+1
						// 00:00, value D+2 08:00 and end D+2 00:00.
						return new KeyValuePair<DateTime?, DateTime?>(lauftag.AddDays(-1), lauftag.Add(morningFrom));
					case 2:
						// Example with the default 12:00: status 2 on day D gives D 12:00 for the
						// key, the value and ooOEndDate alike.
						ooOEndDate = lauftag.Add(morningTo);
						return new KeyValuePair<DateTime?, DateTime?>(lauftag.Add(morningTo), lauftag.Add(morningTo));
					case 3:
						ooOEndDate = lauftag;
						return new KeyValuePair<DateTime?, DateTime?>(lauftag.AddDays(-1), lauftag.Add(morningFrom));
					case 0:
						lauftag = lauftag.AddDays(1);
						break;
					default:
						lauftag = lauftag.AddDays(1);
						break;
				}
			}
			return new KeyValuePair<DateTime?, DateTime?>(null, null);
		}
	}
}
