using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.Data.SqlClient;

using EvroLor.Utils;
using EvroLor;
using EvroLor.Utils.Licence;
using EvroLor.UserManagement;
using EvroLor.CommonDatabase;

using QuavaTor.Businnes.Service;
using QuavaTor.Common;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.Utils.SyncService;
using Evrolor.Common.PersonalAkte;
using EvroLor.Utils.ChangeLog;
using Evrolor.Common.Core;

using Stimulsoft.Report;

namespace QuavaTor.Businnes
{
    /// <summary>
    /// Single entry point from the user interface into the business services. Almost every member
    /// forwards to a static service class, so the rules live in those services. The members below
    /// that carry their own logic are the singleton access, the version stamp, the transfer check,
    /// the rights overloads and the defaulting of a null KontextTyp.
    /// </summary>
    public class Facade : AbstractFacade
    {
        #region Eigentschaften

        /// <summary>
        /// Marked volatile so a thread that skips the lock never sees a reference to a Facade that
        /// is not yet fully constructed. The double-checked locking in Instance depends on this.
        /// </summary>
        private static volatile Facade instance;
        
        /// <summary>
        /// Private lock object used only by the Instance getter. Code outside this class cannot
        /// lock on it, so it cannot deadlock against the getter.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Public fields filled only by SetDBInfo. They stay null until SetDBInfo has run at least
        /// once.
        /// </summary>
        public string server;
        public string datenbank;

        /// <summary>
        /// Private so the only way to get an instance is through Instance.
        /// </summary>
        private Facade()
        {
        }

        /// <summary>
        /// Die einzige Instanz der Fassade.
        /// </summary>
        public static Facade Instance
        {
            // Double-checked locking. The outer null test avoids taking the lock on every call.
            // The inner test stops two threads that both passed the outer test from each creating
            // their own Facade.
            get
            {
                // Any exception during creation is swallowed. In that case the getter returns
                // whatever instance holds, which can be null, and callers get a
                // NullReferenceException later instead of the original error.
                try
                {
                    if (instance == null)
                    {
                        lock (syncRoot)
                        {
                            if (instance == null)
                            {
                                instance = new Facade();
                            }
                        }
                    }
                }
                catch
                {
                }
                // Every call after the first successful creation returns the same object.
                return instance;
            }
        }

        /// <summary>
        /// Settable flag with no logic of its own in this class. What setting it changes depends on
        /// whoever reads it.
        /// </summary>
        public bool DbUpdate { get; set; }

        /// <summary>
        /// Read from SingletoneDBConnection on every access and not cached here. A connection
        /// string changed there is visible straight away.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // This is independent of the server and datenbank fields. SetDBInfo does not
                // change this value, and this value does not update those fields.
                return SingletoneDBConnection.Instance.connectionString;
            }
        }

        /// <summary>
        /// Settable reference with no logic here. IsUMUebertragSpeicherbar does not use it; it
        /// reads SingletoneUM.Instance directly.
        /// </summary>
        public SingletoneUM um { get; set; }

        /// <summary>
        /// Übernimmt Server und Datenbank aus der Verbindungszeichenfolge.
        /// </summary>
        /// <param name="connectionString"></param>
        public void SetDBInfo(string connectionString)
        {
            // SqlConnectionStringBuilder throws an ArgumentException when the string is malformed,
            // so a bad string leaves server and datenbank unchanged. If the string is valid but
            // has no Data Source or Initial Catalog, the matching field becomes an empty string,
            // not null.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            // Example: "Data Source=srv01;Initial Catalog=um" gives server = "srv01".
            server = builder.DataSource;
            // The same example gives datenbank = "um".
            datenbank = builder.InitialCatalog;
        }

        /// <summary>
        /// Speichert die aktuelle Programmversion als globalen Parameter, wenn sie neuer als die gespeicherte ist.
        /// </summary>
        public void SaveNewVersionInfo()
        {
            // The version is only recorded when the active application is UM4. For every other
            // product the method does nothing.
            if (GetActiveAplication() != ProduktList.UM4)
                return;

            // The version of the assembly containing this Facade, not of the calling executable.
            // Only Major, Minor and Build take part; Revision is ignored.
            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // The stored value is expected in the form "major.minor.build", which is the format
            // written by VersionUtil.GetVersionMajorMinorBuild below.
            string gespeicherteVersion = Instance.GetGlobalParameter(UM4GlobaleEinstellung.SuiteVersion.Description());

            // Null, empty or whitespace-only means no version has been stored yet. The else branch
            // then writes the current version without comparing.
            if (!string.IsNullOrWhiteSpace(gespeicherteVersion))
            {
                // The split is not validated. A stored value with fewer than three parts makes
                // teile[2] throw an IndexOutOfRangeException. A part that is not an integer makes
                // int.Parse throw a FormatException. Neither exception is caught here.
                string[] teile = gespeicherteVersion.Split('.');
                int build = int.Parse(teile[2]);
                int minor = int.Parse(teile[1]);
                int major = int.Parse(teile[0]);

                // Lexicographic comparison on major, then minor, then build. The stored value only
                // moves forward and is never lowered. Example: stored 2.17.5, running 2.18.0: the
                // minor is greater, so 2.18.0 is written. Running 2.17.4 against the same stored
                // value writes nothing. An equal version writes nothing either.
                if (version.Major > major || (version.Major == major && version.Minor > minor) || (version.Major == major && version.Minor == minor && version.Build > build))
                {
                    // The new value is written in the same three-part format that the parse above
                    // expects, which keeps later comparisons readable.
                    string neueVersion = VersionUtil.GetVersionMajorMinorBuild(version);
                    Instance.SetGlobalParameter(UM4GlobaleEinstellung.SuiteVersion.Description(), neueVersion);
                }
            }
            else
            {
                // First recording of the version. There is no stored value to compare against, so
                // the current version is always written.
                string neueVersion = VersionUtil.GetVersionMajorMinorBuild(version);
                Instance.SetGlobalParameter(UM4GlobaleEinstellung.SuiteVersion.Description(), neueVersion);
            }
        }
        #endregion


        #region CreateAnnualLeaveBackup
        /// <summary>
        /// CreateAnnualLeaveBackup
        /// </summary>
        /// <returns></returns>
        public bool CreateAnnualLeaveBackup(string comment)
        {
            // Forwards to AnnualLeaveService. The comment is passed through unchanged.
            return AnnualLeaveService.CreateAnnualLeaveBackup(comment);
        }
        #endregion

        #region GetAllAnnualLeaveBackupItems
        /// <summary>
        /// GetAllAnnualLeaveBackupItems
        /// </summary>
        /// <returns></returns>
        public List<AnnualLeaveBackupListItem> GetAllAnnualLeaveBackupItems()
        {
            return AnnualLeaveService.GetAllAnnualLeaveBackupItems();
        }
        #endregion

        #region AnnualLeaveRestorFromBackup
        /// <summary>
        /// AnnualLeaveRestorFromBackup
        /// </summary>
        /// <returns></returns>
        public bool AnnualLeaveRestorFromBackup(int backupId)
        {
            // backupId identifies an item as returned by GetAllAnnualLeaveBackupItems.
            return AnnualLeaveService.AnnualLeaveRestorFromBackup(backupId);
        }
        #endregion

        #region AnnualLeaveBackupDelete
        /// <summary>
        /// AnnualLeaveBackupDelete
        /// </summary>
        /// <returns></returns>
        public bool AnnualLeaveBackupDelete(int backupId)
        {
            return AnnualLeaveService.AnnualLeaveBackupDelete(backupId);
        }
        #endregion

        #region CopyJahresUrlaubDatenToTxt
        /// <summary>
        /// CopyJahresUrlaubDatenToTxt
        /// </summary>
        public void CopyJahresUrlaubDatenToTxt()
        {
            AnnualLeaveService.CopyJahresUrlaubDatenToTxt();
        }
        #endregion

        #region RestoreyJahresUrlaubDatenFromTxt
        /// <summary>
        /// RestoreyJahresUrlaubDatenFromTxt
        /// </summary>
        public void RestoreyJahresUrlaubDatenFromTxt()
        {
            AnnualLeaveService.RestoreyJahresUrlaubDatenFromTxt();
        }
        #endregion

        #region Arbeitstag
        /// <summary>
        /// Ermittelt den Status des Benutzers. Anwesend, Anwesend im Parttime, nicht anmesend.
        /// </summary>
        /// <param name="userId">zu prüfender Benutzer.</param>
        /// <returns></returns>
        public UserStatus GetCurrentStatus(ulong userId)
        {
            // Forwards to ArbeitstagService. The status is determined there for the given userId.
            return ArbeitstagService.GetCurrentStatus(userId);
         }

        public KernArbeitsZeitAction GetLastKernStatus(ulong userId)
        {
            return ArbeitstagService.GetLastKernStatus(userId);
        }

        public void SaveNewKernStatus(KernArbeitsZeitAction newStatus)
        {
            ArbeitstagService.SaveNewKernStatus(newStatus);
        }
        #endregion

        #region Bericht
        /// <summary>
        /// muss nur für Umsysteme die Zeiterfassung einsetzen verwendet werden.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public bool IsPartTimeWas(ulong userId, DateTimeOffset start, DateTimeOffset end)
        {
            // Forwards the whole start to end interval, including any offset, to
            // ArbeitstagService.
            return ArbeitstagService.IsPartTimeWas(userId, start, end);
        }

        /// <summary>
        /// Erstellt die ausgewählten Berichte und sendet diese am die ausgewählten Empfänger.
        /// </summary>
        /// <param name="berichtParameter"></param>
        /// <param name="I18N"></param>
        /// <param name="GetDeputyStatusString"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public StringHashMap GenerateBericht(StringHashMap berichtParameter, StringHashMap I18N, Func<ulong?, DeputyStatus, string, KeyValuePair<string, bool>> GetDeputyStatusString = null, string lang = null)
        {

            // GetDeputyStatusString and lang are optional and are passed on as null when the
            // caller leaves them out. How a null value is handled is up to BerichtService.
            return BerichtService.GenerateBericht(berichtParameter, I18N, GetDeputyStatusString, lang);

        }

        /// <summary>
        /// Ermittelt die Berichte der UM4.
        /// </summary>
        /// <returns>Liste der Berichte. </returns>
        public ObservableCollection<Evrolor.Common.Core.BerichtRow> GetBerichte_UM()
        {
            return BerichtService.GetBerichte_UM();
        }



        /// <summary>
        /// Ermittelt die Berichte der Zeiterfsassung.
        /// </summary>
        /// <param name="isEnabled">'true' Berichte die aktiv sind</param>
        /// <returns>Liste der Berichte.</returns>
        public ObservableCollection<Evrolor.Common.Core.BerichtRow> GetBerichte_ZE(bool isEnabled)
        {
            // isEnabled selects the reports to return, as described in the parameter comment.
            return BerichtService.GetBerichte_ZE(isEnabled);
        }

        public bool DeleteLargeDataOfTyp(BericteContextTyp contextId)
        {
            return BerichtService.DeleteLargeDataOfTyp(contextId);
        }

        public bool DeleteLargeData(ulong reportId)
        {
            return BerichtService.DeleteLargeData(reportId);
        }

        public byte[] GetLargeData(ulong reportId)
        {
            return BerichtService.GetLargeData(reportId);
        }

        public LargeData GetLogoLargeData()
        {
            return BerichtService.GetLogoLargeData();
        }

        public List<LargeData> GetLargeDataMetaDaten(ulong userId, BericteContextTyp contextTyp)
        {
            return BerichtService.GetLargeDataMetaDaten(userId, contextTyp);
        }

        public ulong LargeDataHinzufiagen(LargeData largeData)
        {
            return BerichtService.LargeDataHinzufiagen(largeData);
        }
        /// <summary>
        /// days is passed unchanged. How zero or negative values are treated is up to
        /// BerichtService.
        /// </summary>
        public List<LargeData> GetLargeDataOlderThan(int days)
        {
            return BerichtService.GetLargeDataOlderThan(days);
        }

        public string GetSyncServceHTMPMailTemplate()
        {
            return BerichtService.GetSyncServceHTMPMailTemplate();
        }

        public byte[] GetMailLogo()
        {
            return BerichtService.GetMailLogo();
        }

        #endregion

        #region Calculation
        public void UpdateMitarbeiterCacheMitWorks()
        {
            CalculationService.UpdateMitarbeiterCacheMitWorks();
        }
        #endregion

        #region CalendarEntry
        /// <summary>
        /// Elimierer nicht zählenden Intervalt des Eintrags.
        /// </summary>
        /// <param name="absUser">Der betroffener Benutzer.</param>
        /// <param name="startDate">Der Abfrage Startdatum.</param>
        /// <param name="endDate">Der Abfrage Endatum.</param>
        /// <param name="cutEntries">Der Intervalt muss zu angefragten Startdatum- und Endatum angepasst werden.</param>
        /// <param name="overrideAuthenticated"></param>
        /// <param name="loadInvisibles"></param>
        /// <returns></returns>
        public List<CalendarEntry> GetCalculationEntriesOfUser(AbsenceUser absUser, DateTime startDate, DateTime endDate, bool cutEntries, bool overrideAuthenticated = false, bool loadInvisibles = true)
        {
            // Every optional flag is forwarded unchanged. The defaults (not overriding
            // authentication, loading invisible entries) are set in this signature, so changing
            // them here changes the behaviour for every caller that leaves them out.
            return CalendarEntryService.GetCalculationEntriesOfUser(absUser, startDate, endDate, cutEntries, overrideAuthenticated, loadInvisibles);
        }

        public CalendarEntry CutEntryForCalculation(CalendarEntry calEntry)
        {
            return CalendarEntryService.CutEntryForCalculation(calEntry);
        }

        public void MailNochmalSenden(ulong entryId)
        {
            CalendarEntryService.MailNochmalSenden(entryId);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- und Homeofficetage den angegebenen Benutzern ab dem Startdatum bis zum Enddatum.
        /// </summary>
        /// <param name="users">Liste der Benutzen für die Urlaub- und Homeofficetage ermittelt werden sollten.</param>
        /// <param name="startDate">Das startdatum der Abfrage.</param>
        /// <param name="endDate">Das endatum der Abfrage.</param>
        /// <param name="overrideAuthenticated"></param>
        /// <param name="adjustDates"></param>
        /// <param name="loadInvisibles"></param>
        /// <param name="preFillCache"></param>
        /// <returns>alle Urlaub- und Homeofficetage der Benutzer.</returns>
        public CalendarEntryList GetCalendarEntriesOfUsers(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate, bool overrideAuthenticated = false, bool adjustDates = true, bool loadInvisibles = true, bool preFillCache = false)
        {
            // The defaults adjustDates = true and loadInvisibles = true mean callers get adjusted
            // dates and invisible entries unless they ask otherwise.
            return CalendarEntryService.GetCalendarEntriesOfUsers(users, startDate, endDate, overrideAuthenticated, adjustDates, loadInvisibles, preFillCache);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- und Homeofficetage die einem Benutzer zugewiesen sind zwischen den angegebenen Zeitspanne.
        /// </summary>
        /// <param name="userID">Die ID des Benutzers.</param>
        /// <param name="startDate">Das startdatum der Abfrage.</param>
        /// <param name="endDate">Das Endatum der Abfrage.</param>
        /// <param name="adjustDates"></param>
        /// <param name="loadInvisibles"></param>
        /// <param name="preFillCache"></param>
        /// <returns></returns>
        public CalendarEntryList GetCalendarEntriesOfUser(ulong userID, DateTime startDate, DateTime endDate, bool adjustDates = true, bool loadInvisibles = true, bool preFillCache = false)
        {
            // Same defaults as the multi-user overload, for a single user id.
            return CalendarEntryService.GetCalendarEntriesOfUser(userID, startDate, endDate, adjustDates, loadInvisibles, preFillCache);
        }

        public CalendarEntryList GetOvertimeEntriesOfUser(ulong userID, DateTime startDate, DateTime endDate, bool getdep = true, bool getchanger = true, bool adjustDates = true)
        {
            // By default the lookup includes deputy and changer data and adjusts dates. Set getdep
            // or getchanger to false to leave that data out.
            return CalendarEntryService.GetOvertimeEntriesOfUser(userID, startDate, endDate, getdep, getchanger, adjustDates);
        }

        public CalendarEntryTypeList GetCalendarEntryTypes()
        {
            return CalendarEntryService.GetCalendarEntryTypes();
        }

        public CalendarEntryTypeApprovalSettingList GetCalendarEntryApprovalSettingsOfUser(ulong userID)
        {
            return CalendarEntryService.GetCalendarEntryApprovalSettingsOfUser(userID);
        }

        /// <summary>
        /// Ermittelt die Anwesenheits- und Abwesenheitstypen um dies den Benutzern anzuzeigen.
        /// </summary>
        /// <returns>Liste der Typen</returns>
        public ObservableCollection<CalendarEntryTypeVM> GetCalendarEntryTypesVM()
        {
            return CalendarEntryService.GetCalendarEntryTypesVM();
        }

        /// <summary>
        /// Ermittelt die CalendarEntryType mit der angegebenen ID.
        /// </summary>
        /// <param name="typeID">Die Id des Typs</param>
        /// <returns>Der Typ</returns>
        public CalendarEntryType GetCalendarEntryTypeByID(int typeID)
        {
            return CalendarEntryService.GetCalendarEntryTypeByID(typeID);
        }
        /// <summary>
        /// Ermittelt alle Urlaub- und Homeoffice tage die mit einem angegeben Typ.
        /// </summary>
        /// <param name="typeID">Die ID des Typs.</param>
        /// <returns>Liste aller Urlaub- und Homeoffice tage die es für den angegebenen Tyo gibt.</returns>
        public List<CalendarEntry> GetCalendarEntrysOfTyp(int typeID)
        {
            return CalendarEntryService.GetCalendarEntrysOfTyp(typeID);

        }
        /// <summary>
        /// Sucht den Anwesenheit- oder Abwesenheitstypen aus die ID.
        /// </summary>
        /// <param name="entryClassId">CalendarEntryClass  des Typs.</param>
        /// <returns>Typ der der gefunden worden ist. Wenn den Typ nicht gibt wird null geliefert.</returns>
        public CalendarEntryType GetCalendarEntrysOfClass(string entryClassId)
        {
          return  CalendarEntryService.GetCalendarEntrysOfClass(entryClassId);
        }

        /// <summary>
        /// Setzt einen neuen oder ändert ein bestehenden Anwesenheits- oder Abwesenheitstyp.
        /// </summary>
        /// <param name="caltype">Der Anwesenheits- oder Abwesenheitstyp der geändert oder befüllt werden sollte.</param>
        /// <returns>Die ID des Anwesenheits- oder Abwesenheitstyp.</returns>
        public int SetCalendarEntryType(CalendarEntryType caltype)
        {
            // Creates or updates the type in a single call. Whether a new type is inserted or an
            // existing one updated is decided by CalendarEntryService based on the passed object.
            return CalendarEntryService.SetCalendarEntryType(caltype);
        }

        /// <summary>
        /// Anwesenheits- oder Abwesenheitstyp löschen.
        /// Ob und wie es gelöscht wird, wird anhand des Typs entschieden: es gibt bspw. 2 Standardtyps die dürfen nie gelöscht werden,
        /// so wie auch Typen die genutzt worden normal auch nicht gelöscht werden dürfen.
        /// </summary>
        /// <param name="typeID">Die ID des zu löschenden Typs.</param>
        /// <returns>Der Status, ob das löschen geklappt (oder der Typ nicht gelöscht werden musste) hat.</returns>
        public bool DeleteCalendarEntryType(int typeID)
        {
            // The rules about which types may be deleted are applied in CalendarEntryService, not
            // here.
            return CalendarEntryService.DeleteCalendarEntryType(typeID);
        }

        /// <summary>
        /// Anwenderspezifischen Genehmigungseinstellungen löschen.
        /// </summary>
        /// <param name="userID">die ID des Mitarbeiters dessen Einstellung gelöscht weden soll.</param>
        /// <param name="calType"> der Type bei dem Genehmigungseinstellungen gelöscht weden soll.</param>
        /// <returns></returns>
        public bool DeleteCalendarEntryApprovalSettingOfUser(ulong userID, CalendarEntryType calType)
        {
            return CalendarEntryService.DeleteCalendarEntryApprovalSettingOfUser(userID, calType);
        }

        /// <summary>
        /// Anwenderspezifischen Genehmigungseinstellungen neu anlegen/setzen.
        /// Wenn zu einem Type und einem Benutzer nicht bereits ein Eintrag besteht, wird ein Neuer erstellt,
        /// andernfalls wird der vorhandene geändert.
        /// </summary>
        /// <param name="userID">die ID des Mitarbeiters dessen Einstellung hinzugefügt oder geändert weden soll.</param>
        /// <param name="calType">der Type bei dem Genehmigungseinstellungen hinzugefügt oder geändert weden soll.</param>
        /// <param name="multipleApproval"></param>
        /// <param name="deputyNeeded">Stellvertretungseinstellung für einen bestimmten Anwesenheits- bzw. Abwesenheitstyp.</param>
        /// <param name="approvalNeeded">Genehmigungseinstellung für einen bestimmten Anwesenheits- bzw. Abwesenheitstyp.</param>
        /// <returns></returns>
        public bool SetCalendarEntryApprovalSettingOfUser(ulong userID, CalendarEntryType calType, bool multipleApproval, bool deputyNeeded, bool approvalNeeded)
        {
            // Creates or updates. See the summary above for when each happens.
            return CalendarEntryService.SetCalendarEntryApprovalSettingOfUser(userID, calType, multipleApproval, deputyNeeded, approvalNeeded);

        }

        public int CountCalendarEntriesOfUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            return CalendarEntryService.CountCalendarEntriesOfUser(userId, startDate, endDate);
        }

        public void RemoveFromgGlobalCalendarEntryLightCache(ulong userId, DateTime month)
        {
            CalendarEntryService.RemoveFromgGlobalCalendarEntryLightCache(userId, month);
        }

        /// <summary>
        /// Ermittelte alle Urlaubs-und Homeofficeeinträge in einem gewissen Zeitraum, gekürzt auf nur Tag,
        /// Benutzer-ID, .Display-Status sowie UMWeb-Status.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="visible">wenn true => holt alle Einträge ansonten wo DisplayPriority != 2</param>
        /// <param name="isNurHaupWert"></param>
        /// <returns></returns>
        public List<CalendarEntryLight> GetCalendarEntrieLightAllUsers(DateTime startDate, DateTime endDate, bool visible = true, bool isNurHaupWert = false)
        {
            // With the defaults, entries of every display priority are returned and the
            // isNurHaupWert restriction is not applied.
            return CalendarEntryService.GetCalendarEntrieLightAllUsers(startDate, endDate, visible, isNurHaupWert);
        }

        public List<CalendarEntryLight> GetCalendarEntrieLightFromUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            return CalendarEntryService.GetCalendarEntrieLightFromUser(userId, startDate, endDate);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- und Homeofficetage die von den angegebenen Benutzern beantragt worden sind
        /// und zu der angegebenen Zeitspanne gehören.
        /// </summary>
        /// <param name="users">Liste der Benutzen für die beantragt Urlaub- und Homeofficetage ermittelt werden sollten.</param>
        /// <param name="startDate">Das startdatum der Abfrage.</param>
        /// <param name="endDate">Das endatum der Abfrage.</param>
        /// <returns>Urlaub und Homeofficetag der Benutzer</returns>
        public CalendarEntryList GetPendingEntriesCanView(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            return CalendarEntryService.GetPendingEntriesCanView(users, startDate, endDate);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- und Homeofficetage.
        /// </summary>
        /// <param name="users">Liste der Benutzen für die beantragt Urlaub- und Homeofficetage ermittelt werden sollten.</param>
        /// <param name="startDate">Das startdatum der Abfrage.</param>
        /// <param name="endDate">Das endatum der Abfrage.</param>
        /// <returns>Urlaub- und Homeofficetage.</returns>
        public CalendarEntryList GetEntriesForCurrentView(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            return CalendarEntryService.GetEntriesForCurrentView(users, startDate, endDate);
        }

        public void ResetUMWebFromVisible()
        {
            CalendarEntryService.ResetUMWebFromVisible();
        }


        /// <summary>
        /// Ermittelt die letzte Änderung bzw. Ausführung des Eintrags.
        /// </summary>
        /// <param name="calendarEntryID">Die ID des Eintrags dessen letzten Änderung bzw. Ausführung gesucht wird.</param>
        /// <param name="withNullDisplayPriority"></param>
        /// <returns></returns>
        public CalendarEntryChange GetLastEntryChange(ulong calendarEntryID, bool withNullDisplayPriority = false)
        {
            return CalendarEntryService.GetLastEntryChange(calendarEntryID, withNullDisplayPriority);
        }

        /// <summary>
        /// Ermittelt den Urlaub- oder Homeofficetag mit der angegebenen ID.
        /// </summary>
        /// <param name="calEntryID">Die ID des Urlaub- bzw Homeoffice-tags.</param>
        /// <returns> Urlaub- bzw Homeoffice-tag der ermittelt worden ist.
        /// Wenn es keinen Tag mit der ID gibt wird null geliefert.</returns>
        public CalendarEntry GetCalendarEntryByID(ulong calEntryID)
        {
            return CalendarEntryService.GetCalendarEntryByID(calEntryID);

        }

        /// <summary>
        /// Versucht den kollidierenden Urlaub- oder Homeoffice tag zu ändern.
        /// Dies versucht man indem man den ursprünglichen tag von der bestehende tag (der am selben Datum ist) abzieht
        /// und den rest zu alle tage die mit Ausnahme von dem neu tag vom selben Typ ist addiert.
        /// </summary>
        /// <param name="AdjustedEntry">der Neutag zum anlegen mit den vom Benutzer eingegebenen daten.</param>
        /// <param name="CollidingEntry">der bestehender tag odre tage die am selben Datum kollidiert.</param>
        /// <returns>Wenn die anpassung erfolgreich ist wird die osErmittelter ID von dem angepasten tag geliefert. Ansonten null.</returns>
        public ulong AdjustCollidingEntry(CalendarEntry AdjustedEntry, CalendarEntry CollidingEntry)
        {
            // Returns a ulong, so the "null" in the summary cannot be returned as such. Check the
            // service for the value it returns on failure.
            return CalendarEntryService.AdjustCollidingEntry(AdjustedEntry, CollidingEntry);
        }

        /// <summary>
        /// Setzt den Urlaub oder Homeoffice-tag 
        /// Window open to set the CalendarEntry
        /// </summary>
        /// <param name="calEntry"></param>
        /// <param name="calEntryChange"></param>
        /// <param name="message"></param>
        /// <param name="withMsgBox"></param>
        /// <param name="exceeds"></param>
        /// <param name="mailChange"></param>
        /// <param name="userFieldValues"></param>
        /// <param name="isAlwaysAllowed"></param>
        /// <param name="firstEntry"></param>
        /// <param name="sendMails"></param>
        /// <returns></returns>
        public ulong SetCalendarEntry(CalendarEntry calEntry, string calEntryChange, ref string message, bool withMsgBox = true, bool exceeds = false, string mailChange = "", Dictionary<EvroLor.AbsenceManagement.CustomField, string> userFieldValues = null, bool isAlwaysAllowed = false, CalendarEntry firstEntry = null, bool sendMails = true)
        {
            // message is passed by ref, so text the service writes into it reaches the caller.
            // With the defaults a message box may be shown and mails are sent; batch callers
            // should pass withMsgBox = false and, if needed, sendMails = false.
            return CalendarEntryService.SetCalendarEntry(calEntry, calEntryChange, ref message, withMsgBox, exceeds, mailChange, userFieldValues, isAlwaysAllowed, firstEntry, sendMails);
        }

        /// <summary>
        /// Zur Aktualisierung der CalendarEntries Elemente des UserInterval-Cache
        /// </summary>
        /// <param name="calEntry"></param>
        public void UpdateLightCalendarEntriesCache(CalendarEntry calEntry)
        {
            CalendarEntryService.UpdateLightCalendarEntriesCache(calEntry);
        }

        /// <summary>
        /// Setzt den angegebenen Intervall des Abwesenheitstages zum letzten Status zurück.
        /// </summary>
        /// <param name="calEntry"></param>
        /// <param name="message"></param>
        /// <returns>Wenn das zurücksetzten geklappt hat wird die ID des neuen Eintrag zurück geliefert, ansonten null.</returns>
        public ulong SetCalendarEntryToPreviousStatus(CalendarEntry calEntry, ref string message)
        {
            // message is passed by ref so the caller receives the service's text.
            return CalendarEntryService.SetCalendarEntryToPreviousStatus(calEntry, ref message);
        }

        /// <summary>
        /// Erstellt alle Urlaub- oder Homeoffice-tage aus einen CalendarEntry als einmalige Wiederholung.
        /// </summary>
        /// <param name="serial">die Serialdefinition des tages.</param>
        /// <returns>Wenn die Erstellung geklappt hat, wird die ensprechende ID zurück geliefert, ansonten null.</returns>
        public ulong SetSerialCalendarEntry(CalendarEntrySerial serial)
        {
            return CalendarEntryService.SetSerialCalendarEntry(serial);
        }

        /// <summary>
        /// Speichert die weiteren benutzer in der Tabelle sync_mail_has_dep, die Benutzer die vom Urlaub- oder Homeofficetag benachrichtigt werden.
        /// </summary>
        /// <param name="calEntry">der Tag von dem Benutzer benachrichtigt werden.</param>
        public void SaveOtherDeputys(CalendarEntry calEntry)
        {
            CalendarEntryService.SaveOtherDeputys(calEntry);
        }

        /// <summary>
        /// Fügt die Serienid eines Urlaub- oder Hmeoffice tages zu.
        /// </summary>
        /// <param name="calEntry">der Tag</param>
        /// <param name="serialID">die ID der Urlaub- oder Homeoffice tag serie zu dem dieser tag gehört.</param>
        /// <returns>Wenn das zufügen geklappt hat wird die ID des tages zurück geliefert, ansonten null.</returns>
        public ulong SetCalendarEntrySerialID(CalendarEntry calEntry, ulong serialID)
        {
            return CalendarEntryService.SetCalendarEntrySerialID(calEntry, serialID);
        }

        /// <summary>
        /// Fügt einen Aktionsinfo Datensatz hinzu.
        /// </summary>
        /// <param name="action">der Aktionsinfo Datensatz</param>
        public void InsertActionInfo(ActionMessageEX action)
        {
            CalendarEntryService.InsertActionInfo(action);
        }

        public string GetHasBeenInformed()
        {
            return CalendarEntryService.GetHasBeenInformed();
        }

        /// <summary>
        /// Liste von actionmessages Stellvertretern und Benutzern die Informiert werden sollen löschen.
        /// </summary>
        public void ClearActionMessageList()
        {
            CalendarEntryService.ClearActionMessageList();
        }




        /// <summary>
        /// Ermittelt alle Urlaub- und Homeofficetage des angegebenen Benutzers zur angegebenen Zeitspanne.
        /// </summary>
        /// <param name="deputies">der Benutzer für die Urlaub- und Homeofficeendatum ermittelt werden.</param>
        /// <param name="startDate">dass Startdatum der Abfrage</param>
        /// <param name="endDate">das endatum der Abfrage</param>
        /// <param name="adjustDates"></param>
        /// <param name="doNotCache"></param>
        /// <param name="preFillCache"></param>
        /// <returns>Urlaub-und Homeofficetage der gesucht wurde. wenn der Benutzer kein Stellvertreter ist wird eine leere liste zurück geliefert.</returns>
        public CalendarEntryList GetCalendarEntriesOfDeputies(IEnumerable<AbsenceUser> deputies, DateTime startDate, DateTime endDate, bool adjustDates = true, bool doNotCache = false, bool preFillCache = false)
        {
            // Overload that takes a set of deputies. The next overload takes a single deputy id.
            return CalendarEntryService.GetCalendarEntriesOfDeputies(deputies, startDate, endDate, adjustDates, doNotCache, preFillCache);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- und Homeofficetage des angegebenen Benutzers zur angegebenen Zeitspanne.
        /// </summary>
        /// <param name="deputyId">die ID des benutzer dessen Urlaub- und Homeofficeendatum ermittelt werden.</param>
        /// <param name="startDate">dass Startdatum der Abfrage</param>
        /// <param name="endDate">das endatum der Abfrage</param>
        /// <param name="adjustDates"></param>
        /// <param name="doNotCache"></param>
        /// <param name="preFillCache"></param>
        /// <returns>Urlaub-und Homeofficetage der gesucht wurde. wenn der Benutzer kein Stellvertreter ist wird eine leere liste zurück geliefert.</returns>
        public CalendarEntryList GetCalendarEntriesOfDeputies(ulong deputyId, DateTime startDate, DateTime endDate, bool adjustDates = true, bool doNotCache = false, bool preFillCache = false)
        {
            // Single-deputy overload with the same optional flags as the set overload above.
            return CalendarEntryService.GetCalendarEntriesOfDeputies(deputyId, startDate, endDate, adjustDates, doNotCache, preFillCache);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- und Homeofficetage als CalendarEynryLight Objekt des angegebenen Benutzers zur angegebenen Zeitspanne.
        /// </summary>
        /// <param name="deputyId">die ID des benutzer dessen Urlaub- und Homeofficeendatum ermittelt werden.</param>
        /// <param name="startDate">dass Startdatum der Abfrage</param>
        /// <param name="endDate">das endatum der Abfrage</param>
        /// <returns>Urlaub-und Homeofficetage der gesucht wurde. wenn der Benutzer kein Stellvertreter ist wird eine leere liste zurück geliefert.</returns>
        public List<CalendarEntryLight> GetLightCalendarEntriesOfDeputies(ulong deputyId, DateTime startDate, DateTime endDate)
        {
            return CalendarEntryService.GetLightCalendarEntriesOfDeputies(deputyId, startDate, endDate);
        }

        /// <summary>
        /// Zeigt den höchsten Fehler der Abwesenheitsprüfung,
        /// wobei Logik: => Hard verhindert, => Soft Warnung
        /// </summary>
        /// <param name="dates">die zu prüfende Daten</param>
        /// <param name="userExclusionsTimespans">ein Dictionary mit Usernum und ihrer zu prüfenden Zeitspannen, an denen der User nicht anwesend sein sollte</param>
        /// <returns>den höchsten Typ des Fehlers der Abwesenheitsprüfung</returns>
        public EntryCreationWarningLevel TestSkillAttendanceOnDates(List<DateTime> dates, Dictionary<ulong, List<Tuple<DateTime, DateTime>>> userExclusionsTimespans)
        {
            return CalendarEntryService.TestSkillAttendanceOnDates(dates, userExclusionsTimespans);
        }

        /// <summary>
        /// Überprüft, ob man diese Aktion mit diesem Eintrag machen darf.
        /// </summary>
        /// <param name="calEntry"></param>
        /// <param name="calEntryChange"></param>
        /// <param name="message"></param>
        /// <param name="withMsg"></param>
        /// <returns></returns>
        public bool CheckCalendarEntryAction(CalendarEntry calEntry, string calEntryChange, ref string message, bool withMsg = true)
        {
            // Overload that takes a full CalendarEntry. The next overload does the same for a
            // CalendarEntryLight. Both pass message by ref.
            return CalendarEntryService.CheckCalendarEntryAction(calEntry, calEntryChange, ref message, withMsg);
        }

        public bool CheckCalendarEntryAction(CalendarEntryLight calEntry, string calEntryChange, ref string message, bool withMsg = true)
        {
            // Same check as above for the light entry type.
            return CalendarEntryService.CheckCalendarEntryAction(calEntry, calEntryChange, ref message, withMsg);
        }

        /// <summary>
        /// Prüft ob der Benutzer die Berechtigung für den zu erstellenden Eintrag hat.
        /// </summary>
        /// <param name="calendarEntryTemplate">den zu erstellenden Eintrag.</param>
        /// <param name="entryUser">der Benutzer dessen Eintrag wird erstellt wird.</param>
        /// <param name="seriesUsers">die Mitarbeiters dessen Einträge erstellt werden, wenn es man der Benutzer ist der die Einträge erstellt, werden die Einträge in selbes Berechtigungslevel wie der Eintrag entry erstellt zurückgeliefert.</param>
        /// <returns>Der Berechtigungslevel desen Eintrags.</returns>
        public EntryCreationWarningLevel TestEntryCreateRights(CalendarEntry calendarEntryTemplate, AbsenceUser entryUser, IEnumerable<EvroLor.UserManagement.User> seriesUsers)
        {
            return CalendarEntryService.TestEntryCreateRights(calendarEntryTemplate, entryUser, seriesUsers);
        }

        /// <summary>
        /// Testet ob der Zeitraum einen negativen Wert hat, wenn Urlaub einer oder mehrere Tage von negative wechselt wird
        /// eine Warning geliefert.
        /// </summary>
        /// <param name="calEntryTemplate"></param>
        /// <param name="usr"></param>
        /// <returns></returns>
        public EntryCreationWarningLevel EntryExceeds(CalendarEntry calEntryTemplate, AbsenceUser usr)
        {
            return CalendarEntryService.EntryExceeds(calEntryTemplate, usr);
        }

        /// <summary>
        /// Prüft ob der Stellvertreter während der Zeitraum des Urlaub- oder Homeoffice tag eingetragen ist.
        /// </summary>
        /// <param name="calEntry">Der Urlaub- oder Homeoffice tag</param>
        /// <param name="entryUser">Der Benutzer, dessen tag geprüft wird.</param>
        /// <param name="deputyEntryList">Die Liste der Urlaub- oder Homeoffice des Stellvertreters.</param>
        /// <returns>Level des grad der Kollision des tages mit dem stellvertreter.</returns>
        public EntryCreationWarningLevel TestForDeputyCollisions(CalendarEntry calEntry, AbsenceUser entryUser, CalendarEntryList deputyEntryList)
        {
            return CalendarEntryService.TestForDeputyCollisions(calEntry, entryUser, deputyEntryList);
        }

        /// <summary>
        /// das wird nicht anders als das nur ein urlaub am selben zeitraum vertritt
        /// </summary>
        /// <param name="calEntry"></param>
        /// <returns></returns>
        public EntryCreationWarningLevel TestForDeputyCollisionsRG(CalendarEntry calEntry)
        {
            return CalendarEntryService.TestForDeputyCollisionsRG(calEntry);
        }

        /// <summary>
        /// Prüft ob der Stellvertreter während der Zeitraum des Urlaub- oder Homeoffice tag eingetragen ist.
        /// </summary>
        /// <param name="calEntry">Der Urlaub- oder Homeoffice tag</param>
        /// <param name="entryUser">Der Benutzer, dessen tag geprüft wird.</param>
        /// <returns>Level des grad der Kollision des tages mit dem stellvertreter.</returns>
        public EntryCreationWarningLevel TestForDeputyCollisions(CalendarEntry calEntry, AbsenceUser entryUser)
        {
            return CalendarEntryService.TestForDeputyCollisions(calEntry, entryUser);
        }

        public List<ActionMessageEX> GetLastActionInfo()
        {
            return CalendarEntryService.GetLastActionInfo();
        }

        /// <summary>
        /// Benutzerdefinierte Arbeitszeitelemente eines bestimten users holen.
        /// Ausgenommen davon ist die Arbeit pro -Wochentag Definition.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public WorkDayList GetUserWorkDays(EvroLor.UserManagement.User user)
        {
            return CalendarEntryService.GetUserWorkDays(user);
        }

        /// <summary>
        /// Erstellen die Urlaub- und Homeofficetagserei
        /// </summary>
        /// <param name="serialEntry">den Urlaub- und Homeofficetages</param>
        public void CreateSerials(ref Evrolor.Common.Core.Serie.CalendarEntrySeriaDefinition serialEntry)
        {
            // serialEntry is passed by ref, so the service can replace the caller's reference with
            // a different object.
            CalendarEntryService.CreateSerials(ref serialEntry);
        }

        public List<UserMessageVer2> GetUserMessagesByCalEntry(ulong calEntryId)
        {
            return CalendarEntryService.GetUserMessagesByCalEntry(calEntryId);
        }

        public string CheckIfCancelOrCancelApplication(CalendarEntry calEntry = null, ulong calEntryId = 0)
        {
            // Either an entry or an id can be given. Both default to "not given" (null and 0); how
            // the service picks between them is decided there.
            return CalendarEntryService.CheckIfCancelOrCancelApplication(calEntry, calEntryId);
        }

        public CalendarEntryLight GetCalendarEntryLight(ulong entryId, bool needCacheUpdate = true)
        {
            // With the default needCacheUpdate = true, the service is asked to update the cache as
            // part of the call.
            return CalendarEntryService.GetCalendarEntryLight(entryId, needCacheUpdate);
        }

        public List<CalendarEntry> GetCalendarEntryAfterTime(ulong userId)
        {
            return CalendarEntryService.GetCalendarEntryAfterTime(userId);
        }

        public bool MayEditEntry(ulong entryId, bool allowRemoved = true)
        {
            // By default removed entries are included in the check (allowRemoved = true).
            return CalendarEntryService.MayEditEntry(entryId, allowRemoved);



        }

        /// <summary>
        /// Löscht einen Urlaub- oder Homeoffice tages.
        /// </summary>
        /// <param name="entryId">die id des Dlöschenden tages.</param>
        /// <returns>Wenn das löschen erfolgreich ist wird true zurück geliefert, ansonten false.</returns>
        public bool DeleteCalendarEntry(ulong entryId)
        {
            return CalendarEntryService.DeleteCalendarEntry(entryId);

        }

        /// <summary>
        /// Bucht die angegebene Stunden auf den angegebenen Benutzer.
        /// </summary>
        /// <param name="calEntry">Der Überstunden Urlaub- oder Homeoffice Präsenzzeit buch.</param>
        /// <param name="overTimeMade">Der status der Buchung, wenn True => Buchung wird als Gutschrift eingeschtegen, sonten als Entnahme.</param>
        /// <param name="calEntryChange">Der tag bei dem die Buchung erstellt worde</param>
        /// <returns>Wenn die Buchung erfolgreich ist wird die Id des Urlaub- oder Homeoffice tags mit der buchung, ansonten null.</returns>
        public ulong SetManualOverTimeEntry(CalendarEntry calEntry, bool overTimeMade, string calEntryChange)
        {
            return CalendarEntryService.SetManualOverTimeEntry(calEntry, overTimeMade, calEntryChange);
        }

        /// <summary>
        /// Ändert den Status ob ein Urlaub- oder Homeoffice tag angezeigt werden soll.
        /// </summary>
        /// <param name="entryId">Der Tag bei dem der Visible-wert geändert werden sollte.</param>
        /// <param name="newVisible">der Neu Status ob der Tag angezeigt werden soll.</param>
        public void SaveNewVisibleStatus(ulong entryId, bool newVisible)
        {
            CalendarEntryService.SaveNewVisibleStatus(entryId, newVisible);
        }

        /// <summary>
        /// Fügt zu einen Befehl-Info Eintrags.
        /// </summary>
        /// <param name="Text">der Text.</param>
        /// <param name="logKontextId">die ID der Daten auf der der Befehl ausgeführt worden ist.</param>
        /// <param name="logKontextTyp">der Typ der Daten auf der der Befehl ausgeführt worden ist.</param>
        /// <param name="logKategorie">Die Kategorier des Befehls.</param>
        public void AddLog(string Text, ulong logKontextId, LogKontextTyp logKontextTyp, LogKategorie logKategorie)
        {
            CalendarEntryService.AddLog(Text, logKontextId, logKontextTyp, logKategorie);
        }

        public void EntryDayTimeErrorCorectur(ulong entryId, string newEntryDayTimeId)
        {
            CalendarEntryService.EntryDayTimeErrorCorectur(entryId, newEntryDayTimeId);
        }

        public void SetOverTimeMinutes(ulong entryId, int overTimeMinutes)
        {
            CalendarEntryService.SetOverTimeMinutes(entryId, overTimeMinutes);
        }

        /// <summary>
        /// Erstellt einen neuen Urlaub- oder Homeoffice-tag Gruppeneintrag und liefert die ID von diesem zurück.
        /// </summary>
        /// <returns>Die ID des erstellten Eintrags.</returns>
        public int SetNewCalendarEntryGroup()
        {
            return CalendarEntryService.SetNewCalendarEntryGroup();
        }

        /// <summary>
        /// Das letzte flag füllen für alle Urlaub- oder Homeoffice tage die der tag als Gruppe habenh.
        /// </summary>
        /// <param name="calendarEntryGroupId">Die ID des Gruppeneintrags.</param>
        public void UpdateCalendarEntryGroup(int calendarEntryGroupId)
        {
            CalendarEntryService.UpdateCalendarEntryGroup(calendarEntryGroupId);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- oder Homeoffice Tage die in einem Gruppeneintrag enthalten sind.
        /// </summary>
        /// <param name="calendarEntryGroupId">Die ID des Gruppeneintrags.</param>
        /// <returns>Liste der Tage in selber Gruppe.</returns>
        public List<CalendarEntry> GetCalendarEntrysInyGroup(int calendarEntryGroupId)
        {
            return CalendarEntryService.GetCalendarEntrysInyGroup(calendarEntryGroupId);
        }

        /// <summary>
        /// Ermittelt alle Urlaub- oder Homeoffice tage die dem Serienintervalt eines anderen tags unterstehen.
        /// </summary>
        /// <param name="calendarEntrySerialId">Die ID der Serienintervalts.</param>
        /// <returns>Liste der Tage im selben serienintervalt.</returns>
        public List<CalendarEntry> GetCalendarEntrysInySerial(ulong calendarEntrySerialId)
        {
            return CalendarEntryService.GetCalendarEntrysInySerial(calendarEntrySerialId);
        }


        /// <summary>
        /// Lädt den Saldo der Überstunden- und Freizeitkorrektur.
        /// </summary>
        /// <param name="mitarbeiter">der Benutzer zu dem die Überstunden geladen werden sollen.</param>
        /// <param name="UeEintragArt">
        ///  Zahlungs = 0,
        ///  Freizeit = 1,
        ///  Berichtigung = 2,
        ///  alle = Alle,
        /// </param>
        /// <param name="von">der Startzeit der Suche.</param>
        /// <param name="bis">das Endzeit der Suche.</param>
        /// <param name="nurMit0Stunden">Zeit das bezahlt bzw. freigegeben wird.</param>
        /// <returns>Eintragsliste der ermittelten Überstunden-Freizeitkorrektur.</returns>
        public ObservableCollection<CalendarEntry> GetPaymentsAndLeisureBalancing(Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter, int UeEintragArt, DateTime? von, DateTime? bis, bool nurMit0Stunden)
        {
            // UeEintragArt is passed as a raw int. The values listed in the summary must match the
            // ones the service expects.
            return CalendarEntryService.GetPaymentsAndLeisureBalancing(mitarbeiter, UeEintragArt, von, bis, nurMit0Stunden);
        }

        public StringHashMap ImporteAU(string fileName, string lang)
        {
           // lang is passed unchanged to the import.
           return  CalendarEntryService.ImporteAU(fileName, lang);
        }
        #endregion

        #region Datelist
        /// <summary>
        /// Liste der Feiertage
        /// </summary>
        /// <returns></returns>
        public DatelistVM GetHolidaysDateListVM()
        {
            return DateListService.GetHolidaysDateListVM();
        }

        /// <summary>
        /// setzt Datum innerhalb der Region an den ausgewählten Feiertag
        /// </summary>
        /// <param name="cal"></param>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public ulong SetRegionHoliday(CalendarDateVM cal, int regionID)
        {
            // Links the date to the given region.
            return DateListService.SetRegionHoliday(cal, regionID);
        }

        /// <summary>
        ///  importiert einen iCal Datei und gibt die ergänzten Daten zur Änderung zurück
        /// </summary>
        /// <param name="iCalFile"></param>
        /// <returns></returns>
        public DatelistVM importICal(FileInfo iCalFile)
        {
            return DateListService.importICal(iCalFile);
        }

        /// <summary>
        ///  importiert einen iCal Datei und gibt die ergänzten Daten zur Änderung zurück
        /// </summary>
        /// <param name="iCalFile"></param>
        /// <returns></returns>
        public Datelist importUserDefinedICal(FileInfo iCalFile)
        {
            return DateListService.importUserDefinedICal(iCalFile);
        }

        /// <summary>
        /// speichert Region Feiertagsliste
        /// </summary>
        /// <param name="dlVM"></param>
        public int SetRegionDateList(DatelistVM dlVM)
        {
            return DateListService.SetRegionDateList(dlVM);
        }

        /// <summary>
        /// löscht Datelist ID von RegionHoliday Syncmail, welche undefiniert ist
        /// </summary>
        /// <param name="dl"></param>
        /// <returns></returns>
        public bool DeleteDateList(DatelistVM dl)
        {
            return DateListService.DeleteDateList(dl);
        }

        /// <summary>
        /// löscht Datelist ID von RegionHoliday Syncmail, welche undefiniert ist
        /// </summary>
        /// <param name="dl"></param>
        /// <returns></returns>
        public bool DeleteDateList(Datelist dl)
        {
            return DateListService.DeleteDateList(dl);
        }


        /// <summary>
        /// löscht ID eines RegionHoliday undefinierten Datums. 
        /// </summary>
        /// <param name="calendarDateID"></param>
        /// <returns></returns>
        public bool DeleteRegionHoliday(ulong calendarDateID)
        {
            return DateListService.DeleteRegionHoliday(calendarDateID);
        }


        /// <summary>
        /// gibt Datlisten zurück, die ausschliesslich von den Mitarbeitern definiert wurden
        /// </summary>
        /// <returns></returns>
        public DateListCollection GetUserDefinedDateLists()
        {
            return DateListService.GetUserDefinedDateLists();
        }

        public DateListCollection GetUserDefinedDateListsOfOrganisationalUnit(int orgUnitId)
        {
            return DateListService.GetUserDefinedDateListsOfOrganisationalUnit(orgUnitId);
        }

        public void ClearOrganisationalUnitDateLists(int orgUnitId)
        {
            DateListService.ClearOrganisationalUnitDateLists(orgUnitId);
        }

        public void SetDateListToOrganisationalUnit(int orgUnitId, Datelist dl)
        {
            DateListService.SetDateListToOrganisationalUnit(orgUnitId, dl);
        }

        /// <summary>
        /// speichert benutzerdefinierte Datumsliste in SQL
        /// </summary>
        /// <param name="dl"></param>
        /// <returns></returns>
        public int SetDateList(Datelist dl)
        {
            return DateListService.SetDateList(dl);
        }

        /// <summary>
        /// gibt die Feiertage der Länder als Dateliste zurück
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public Datelist GetNationalDatelist(ulong? userId = default(ulong?))
        {
            // userId defaults to null, and null is passed on as it is.
            return DateListService.GetNationalDatelist(userId);
        }

        public List<CalendarDateExtend> GetRegionalCalendarDatelist()
        {
            return DateListService.GetRegionalCalendarDatelist();
        }

        public bool GetIsRegionHoliday(AbsenceUser absenceUser, DateTime tag)
        {
            return DateListService.GetIsRegionHoliday(absenceUser, tag);
        }
        /// <summary>
        /// Alle eingetragenen Datelisten Feiertage laden
        /// </summary>
        /// <returns></returns>
        public List<CalendarDate> ErmittleAlleCalendarDate()
        {
            return DateListService.ErmittleAlleCalendarDate();
        }

        
        public List<Datelist> ErmittleDatelistOhneId( int ohneTypId)
        {
            return DateListService.ErmittleDatelistOhneId(ohneTypId);
        }

        /// <summary>
        /// Gibt das dictionaary UserID | DateListID zurück, welche den Userbezug für die Feiertagsberechnung herstellt.
        /// </summary>
        /// <returns></returns>
        public Dictionary<ulong, int> GetUser_has_DateList(ref DateListCollection holidays)
        {
            // holidays is passed by ref, so the service can fill or replace the caller's
            // collection while building the returned map.
            return DateListService.GetUser_has_DateList(ref holidays);
        }
        #endregion

        #region Gruppen

        /// <summary>
        /// Legt eine neue Gruppe an
        /// </summary>
        /// <param name="gruppe">Die anzulegende Gruppe</param>
        /// <returns></returns>
        public ulong GruppeErstellenAendern(Gruppe gruppe)
        {
            // Creates or changes a group, depending on the passed object.
            return GruppenService.GruppeErstellenAendern(gruppe);
        }

        /// <summary>
        /// Prüft ob eine Gruppe noch Referenzen hat und deshalb nicht gelöscht werden kann
        /// </summary>
        /// <param name="gruppeId"></param>
        /// <returns></returns>
        public bool GruppePruefenZumLoeschen(ulong gruppeId)
        {
            return GruppenService.GruppePruefenZumLoeschen(gruppeId);
        }

        /// <summary>
        /// Löscht eine ausgewählte Gruppe
        /// </summary>
        /// <param name="gruppeId">Die ID der zu löschenden Gruppe.</param>
        /// <returns></returns>
        public ulong GruppeLoeschen(ulong gruppeId)
        {
            return GruppenService.GruppeLoeschen(gruppeId);
        }

        /// <summary>
        /// Ermittelt alle Gruppen
        /// </summary>
        /// <returns>Liste mit allen Gruppen</returns>
        public ObservableCollection<Gruppe> ErmittleAlleGruppen(bool AuchGeloeschte = false)
        {
            // Deleted groups are left out unless AuchGeloeschte is true.
            return GruppenService.ErmittleAlleGruppen(AuchGeloeschte);
        }

        /// <summary>
        /// Ermittelt Gruppen anhand von Suchkriterien
        /// </summary>
        /// <returns>Liste mit Gruppen</returns>
        public ObservableCollection<Gruppe> ErmittleGruppen(GruppenSuchkriterien sk, bool AuchGeloeschte = false)
        {
            return GruppenService.ErmittleGruppen(sk, AuchGeloeschte);
        }

        public Gruppe GetGruppe(ulong gId)
        {
            return GruppenService.GetGruppe(gId);
        }

        /// <summary>
        /// Ändert Mitarbeitergruppenzuordnung Prio, Versatz am Ende, Farbe
        /// </summary>
        /// <param name="gruppenMitarbeiter">die geänderte Gruppenmitarbeiterzuordnung</param>
        /// <returns>True wenn es geklappt hat</returns>
        public bool MitarbeiterGruppeAendern(GruppenMitarbeiter gruppenMitarbeiter)
        {
            return GruppenService.MitarbeiterGruppeAendern(gruppenMitarbeiter);
        }

        /// <summary>
        /// Ermittelt die Mitarbeiter welche der Gruppe noch nicht zugeordnet sind
        /// </summary>
        /// <param name="gruppenId">Die Gruppen Id</param>
        /// <returns>Liste mit den nicht zugeordneten Mitarbetern</returns>
        public ObservableCollection<Mitarbeiter> ErmittleNichtZugeordneteMitarbeiter(ulong gruppenId)
        {
            return GruppenService.ErmittleNichtZugeordneteMitarbeiter(gruppenId);
        }

        /// <summary>
        /// Ermittelt alle Mitarbeiter welche der Gruppe zugeordnet sind
        /// </summary>
        /// <param name="gruppenId">Die Gruppen Id</param>
        /// <returns>Liste mit allen zugeordneten Mitarbetern</returns>
        public ObservableCollection<GruppenMitarbeiter> ErmittleZugeordneteMitarbeiter(ulong gruppenId)
        {
            return GruppenService.ErmittleZugeordneteMitarbeiter(gruppenId);
        }

        /// <summary>
        /// Ordnet Mitarbeiter einer Gruppe zu
        /// </summary>
        /// <param name="gruppenId">Die Gruppen Id</param>
        /// <param name="mitarbeiterZuordnen">Die Liste der zuzuordnenden Mitarbeiter</param>
        /// <param name="von">Gueltig von</param>
        /// <param name="bis">Gueltig bis</param>
        /// <param name="aktiv">Flag ob Gruppenzuordnung gültig ist</param>
        /// <param name="vFarbe">Vordergrundfarbe</param>
        /// <param name="hFarbe">Hintergrundfarbe</param>
        /// <param name="versatzEnde">Versatz am Ende</param>
        /// <param name="prioritaet">Priorität</param>
        /// <returns></returns>
        public List<ulong> MitarbeiterGruppeZuordnen(ulong gruppenId, ObservableCollection<Mitarbeiter> mitarbeiterZuordnen, DateTimeOffset von, DateTimeOffset? bis, bool aktiv, int? vFarbe, int? hFarbe
            , int versatzEnde, int prioritaet)
        {
            // bis is optional (nullable), while von is required. The colours are nullable, so null
            // can be passed for them.
            return GruppenService.MitarbeiterGruppeZuordnen(gruppenId, mitarbeiterZuordnen, von, bis, aktiv, vFarbe, hFarbe, versatzEnde, prioritaet);
        }

        /// <summary>
        /// Löst Zuordnung einer Gruppe auf
        /// </summary>
        /// <param name="mitarbeiterNichtZuordnen">Die Liste der nicht mehr zuzuordnenden Mitarbeiter</param>
        /// <returns></returns>
        public bool MitarbeiterGruppeNichtZuordnen(ObservableCollection<GruppenMitarbeiter> mitarbeiterNichtZuordnen)
        {
            return GruppenService.MitarbeiterGruppeNichtZuordnen(mitarbeiterNichtZuordnen);
        }

        /// <summary>
        /// Ermittelt alle Gruppen in denen ein Mitarbeiter einsortiert ist
        /// </summary>
        /// <param name="ma">Der Mitarbeiter dessen Gruppen ermittelt werden</param>
        /// <returns>Eine Liste der Gruppen</returns>
        public List<GruppenMitarbeiter> ErmittleGruppenDesMitarbeiters(Mitarbeiter ma)
        {
            return GruppenService.ErmittleGruppenDesMitarbeiters(ma);
        }
        #endregion

        #region LargeData & UserPic
        public LargeData ErmittleKundenLogo()
        {
            return LargeDataService.ErmittleKundenLogo();
        }

        public void KundenLogoSpeichern(LargeData kundenLogo)
        {
            LargeDataService.KundenLogoSpeichern(kundenLogo);
        }
        public LargeData ErmittleLargeData(ulong largeDataId)
        {
            return LargeDataService.ErmittleLargeData(largeDataId);
        }

        public ulong LargeDataAendern(LargeData largeData)
        {
            return LargeDataService.LargeDataAendern(largeData);
        }
        /// <summary>
        /// Erstellt neue Large Data in der DB
        /// </summary>
        /// <param name="largeData"></param>
        /// <returns></returns>
        public ulong LargeDataHinzufuegen(LargeData largeData)
        {
            // Forwards to LargeDataService.LargeDataAendern, not to a separate insert method.
            return LargeDataService.LargeDataAendern(largeData);
        }

        /// <summary>
        /// Speichert Bild ab
        /// </summary>
        /// <returns>Neue Id des Bildes</returns>
        public ulong SaveUserBild(ulong userId, ulong bildId, byte[] userBildArray)
        {
            return LargeDataService.SaveUserBild(userId, bildId, userBildArray);
        }

        /// <summary>
        /// Ermittelt das Bild des Users
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>Das Bild</returns>
        public LargeData ErmittleUserBild(ulong userId)
        {
            return LargeDataService.ErmittleUserBild(userId);
        }
        #endregion

        #region Lizenzen
        public void ResetLicense()
        {
            LizenzService.ResetLicense();
        }

        /// <summary>
        /// Liest die Liste den Lizenznamen aus
        /// </summary>
        /// <returns>Fals die Liste leer, wird True zurück geliefert </returns>
        public bool IsSuitelicensesEmpty()
        {
            return LizenzService.IsSuitelicensesEmpty();
        }
        /// <summary>
        /// gibt aktive Anwendung zurück
        /// </summary>
        /// <returns></returns>
        public ProduktList GetActiveAplication()
        {
            return LizenzService.GetActiveAplication();
        }


        /// <summary>
        /// Prüft den gesamte Lizenz aus der Datenbank
        /// </summary>
        /// <returns></returns>
        public bool IsLicenceNull()
        {
            return LizenzService.IsLicenceNull();
        }

        /// <summary>
        /// Datei aus dem Licence File einlesen
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string ReadLicFile(string filename)
        {
            return LizenzService.ReadLicFile(filename);
        }

        /// <summary>
        /// Lädt eine neuen lic-File Lizenz
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool UploadLic(string filename)
        {
            return LizenzService.UploadLic(filename);
        }

        /// <summary>
        /// Delete clearText Fild
        /// </summary>
        public void DeleteLic()
        {
            LizenzService.DeleteLic();
        }
        /// <summary>
        /// Anzahl aktive Benutzer
        /// </summary>
        /// <returns></returns>
        public int GetUsedActiveUserCount()
        {
            return LizenzService.GetUsedActiveUserCount();
        }
        /// <summary>
        /// Anzahl ZE Benutzer, max zaehlend
        /// </summary>
        /// <returns></returns>
        public int GetUsedZEUserCount()
        {
            return LizenzService.GetUsedZEUserCount();
        }
        /// <summary>
        /// Anzahl passive Benutzer, max zaehlend
        /// </summary>
        /// <returns></returns>
        public int GetUsedPassiveUserCount()
        {
            return LizenzService.GetUsedPassiveUserCount();
        }
        /// <summary>
        /// gibt die gelieferte Zuschlagslizenz zurück
        /// </summary>
        /// <returns></returns>
        public bool IsZuschlagLizenzAktiviert()
        {
            return LizenzService.IsZuschlagLizenzAktiviert();
        }

        /// <summary>
        /// gibt die gelieferte InfoBoardLizenz zurück
        /// </summary>
        /// <returns></returns>
        public bool IsInfoBoardAktiviert()
        {
            return LizenzService.IsInfoBoardAktiviert();
        }

        /// <summary>
        /// gibt die gelieferte NettoZeitLizenz zurück
        /// </summary>
        /// <returns></returns>
        public bool IsNettoZeitLizenzAktiviert()
        {
            return LizenzService.IsNettoZeitLizenzAktiviert();
        }

        /// <summary>
        /// gibt die gelieferte Qualifikationslizenz zurück
        /// </summary>
        /// <returns></returns>
        public bool IsQualifikationLizenzAktiviert()
        {
            return LizenzService.IsQualifikationLizenzAktiviert();
        }

        /// <summary>
        /// gibt die gelieferte Personalmodullizenz zurück
        /// </summary>
        /// <returns></returns>
        public bool IsPersonalModulAktiviert()
        {
            return LizenzService.IsPersonalModulAktiviert();
        }

        /// <summary>
        /// gibt die gelieferte Historische Arbeitszeitenmodullizenz zurück
        /// </summary>
        /// <returns></returns>
        public bool IsHistorischeArbeitszeitenModulAktiviert()
        {
            return LizenzService.IsHistorischeArbeitszeitenModulAktiviert();
        }

        /// <summary>
        /// gibt die gelieferte Urlaubstielabzugsmodullizenz zurück.Da die aktuelle UM 4 Version nicht über eine entsprechende Liznz des UrlaubsTeilabzug verfügt, wird standardmässig die Verfügbarkeit der Funktioalität an dieser Stelle signalisert.
        /// </summary>
        /// <returns></returns>
        public bool IsUrlaubsTeilAbzugModulAktiviert()
        {
            // Always returns true and does not ask LizenzService. The summary gives the reason:
            // this functionality is treated as always available.
            return true;
        }

        /// <summary>
        /// gibt die gelieferte Schichtenmodullizenz zurück
        /// </summary>
        /// <returns></returns>
        public bool IsSchichtenModulAktiviert()
        {
            return LizenzService.IsSchichtenModulAktiviert();
        }

        public string GetLicensTyp(ProduktList produkt)
        {
            return LizenzService.GetLicensTyp(produkt);
        }

        public string GetLicensTyp(ModulList modul)
        {
            return LizenzService.GetLicensTyp(modul);
        }

        public int GetActiveUserCount(ProduktList produkt)
        {
            return LizenzService.GetActiveUserCount(produkt);
        }

        public int GetPassiveUserCount(ProduktList produkt)
        {
            return LizenzService.GetPassiveUserCount(produkt);
        }

        public string GetLicensOrgName()
        {
            return LizenzService.GetLicensOrgName();
        }

        public bool GetValidityAlways(ProduktList produkt)
        {
            return LizenzService.GetValidityAlways(produkt);
        }

        public bool GetValidityAlways(ModulList modul)
        {
            return LizenzService.GetValidityAlways(modul);
        }

        public DateTime GetValidityLimit(ProduktList produkt)
        {
            return LizenzService.GetValidityLimit(produkt);
        }

        public DateTime GetValidityLimit(ModulList modul)
        {
            return LizenzService.GetValidityLimit(modul);
        }

        public List<ModulList> GetModulsFrom(ProduktList produkt)
        {
            return LizenzService.GetModulsFrom(produkt);
        }

        public List<LizenzModul> GetModuleMitAktiveBenutzer(ProduktList produkt)
        {
            return LizenzService.GetModuleMitAktiveBenutzer(produkt);
        }

        public List<LizenzModul> GetModuleMitPassiveBenutzer(ProduktList produkt)
        {
            return LizenzService.GetModuleMitPassiveBenutzer(produkt);
        }

        public bool IsDemoLicens(ProduktList produkt)
        {
            return LizenzService.IsDemoLicens(produkt);
        }

        public DateTime GetDemoValidityLimit(UM4GlobaleEinstellung DemoDate, bool isReset = false)
        {
            return LizenzService.GetDemoValidityLimit(DemoDate, isReset);
        }




        /// <summary>
        /// Diese Methode wird verwendet beim Upload und zum Anzeigen der Lizenzdaten in myEvroLor.
        /// </summary>
        /// <returns></returns>
        public LizenzModulListe GetUM4LicensList()
        {
            return LizenzService.GetUM4LicensList();
        }

        public int IsLicKorrekt(string licStr)
        {
            return LizenzService.IsLicKorrekt(licStr);
        }

        public bool IsZeiterfassungAktiviert()
        {
            return LizenzService.IsZeiterfassungAktiviert();
        }

        public DateTime GetCreateDate(ModulList modul)
        {
            return LizenzService.GetCreateDate(modul);
        }

        public bool IsErweiterteJahresUrlaubAktiviert()
        {
            // Read from a global parameter, not from the licence, unlike the other Is...Aktiviert
            // members.
            string value = Instance.GetGlobalParameter(UM4GlobaleEinstellung.ErweiterteUrlaub.Description());

            // Only the exact string "1" counts as active. Null, an empty string, "true" or " 1"
            // all give false.
            if (value == "1")
                return true;

            return false;
        }

        public bool IsAutomaticReportingAktiviert()
        {
            return LizenzService.IsAutomaticReportingAktiviert();
        }

        public bool IsDomainMigrationAktiviert()
        {
            return LizenzService.IsDomainMigrationAktiviert();
        }

        public bool IsReminderAktiviert()
        {
            return LizenzService.IsReminderAktiviert();
        }

        public bool IsPersonalAktaAktiviert()
        {
            return LizenzService.IsPersonalAktaAktiviert();
        }

        #endregion Lizenzen

        #region MailMessages

        /// <summary>
        /// Alle Messages laden
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="creationDate"></param>
        /// <returns></returns>
        public UserMessageList GetUserInboxMessagesLight(ulong userId, DateTime? creationDate = null)
        {
            return MailMessageService.GetUserInboxMessagesLight(userId, creationDate);
        }

        public UserMessageList GetUserOutboxMessagesLight(ulong userId, DateTime? creationDate = null)
        {
            return MailMessageService.GetUserOutboxMessagesLight(userId, creationDate);
        }

        public bool DeleteUserMailMessage(ulong msgId, int delAs = 0)
        {
            return MailMessageService.DeleteUserMailMessage(msgId, delAs);
        }

        #endregion

        #region Maintenance

        /// <summary>
        /// Indexe ohne Toleranzwert aktualisieren.
        /// </summary>
        /// <returns>gibt true zurück wenn die Indexe akualisiert worden ist, ansonten false.</returns>
        public bool IndexesRebuild()
        {
            return MaintenanceService.IndexesRebuild();
        }

        #endregion

        #region Mitarbeiter
        /// <summary>
        /// Prüft die Zeiten der Parttime des User unterhalb von @see{WorkDays}. 
        /// </summary>
        /// <param name="userId">die ID des Benutzers für den geprüft wird.</param>
        /// <param name="tag">Das Datum zu dem geprüft wird.</param>
        /// <returns>True wenn der Benutzer ein Arbeitstag hat, ansonten False.</returns>
        public bool IsWorkDay(ulong userId, DateTime tag)
        {
            return MitarbeiterService.IsWorkDay(userId, tag);
        }

        /// <summary>
        /// Errechnet anhand User.WorkDay bzw der PartTimes die Arbeitszeit des Benutzers an einem bestimmten Tag.
        /// </summary>
        /// <param name="userId">Der Benutzer dessen Arbeitszeit gesucht wird.</param>
        /// <param name="tag">der Tag der gesucht wird</param>
        /// <param name="ohneGleichZeit"></param>
        /// <param name="ohneCalendarEntryId">In der Context: Bearbeiten von CalendarEntry kann es passieren, dass der Benutzer sich ändern will.
        /// Dafür soll man die Id des Calendarentry an die Methode GetSollArbeitsZeit übergeben, so wird bei der Berechnung der EveryBody-Objecten im Cache nicht gesucht</param>
        /// <returns>Die Arbeitszeit des Benutzers am gesuchten tag.</returns>
        public TimeSpan GetSollArbeitsZeit(ulong userId, DateTime tag, bool ohneGleichZeit = false, ulong ohneCalendarEntryId = 0)
        {
            // ohneCalendarEntryId = 0 means no entry is excluded from the calculation.
            return MitarbeiterService.GetSollArbeitsZeit(userId, tag, ohneGleichZeit, ohneCalendarEntryId);

        }

        public List<SyncStatusOfUser> GetCalendarStatus(CalendarTyp calendarTyp)
        {
            return MitarbeiterService.GetCalendarStatus(calendarTyp);
        }

        public void FixErrorInOrganisationalUnit_has_User(long userId)
        {
            MitarbeiterService.FixErrorInOrganisationalUnit_has_User(userId);
        }


        public List<KeyValuePair<long, int>> GetAllUserHasUnitFromSQL()
        {
            return MitarbeiterService.GetAllUserHasUnitFromSQL();
        }

        /// <summary>
        /// Holt alle Die User wortlich aus DB. 
        /// </summary>
        /// <returns>List of User </returns>
        public List<Evrolor.Zeiterfassung.Data.User> GetAllUsersFromSQL()
        {
            return MitarbeiterService.GetAllUsersFromSQL();
        }

        public bool IsLoggedUserLeaderOrAssistentFor(ulong userId)
        {
            return MitarbeiterService.IsLoggedUserLeaderOrAssistentFor(userId);
        }

        public bool IsLeaderOrAssistent(ulong userId, int unitUserLevel)
        {
            return MitarbeiterService.IsLeaderOrAssistent(userId, unitUserLevel);
        }

        public ulong AddEmtyUser(string surname, string firstname)
        {
            return MitarbeiterService.AddEmtyUser(surname, firstname);
        }

        /// <summary>
        /// Aktualisiert den Standardmitarbeiter eines Benutzers.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="deputy"></param>
        public void UpdateDefaultDeputy(ulong userId, ulong deputy)
        {
            MitarbeiterService.UpdateDefaultDeputy(userId, deputy);
        }

        /// <summary>
        /// Speichert die Eigenschaften eines Benutzers ab, einschließlich der Benutzereinstellungen.
        /// </summary>
        /// <param name="userId">Die ID des Nutzers.</param>
        /// <param name="dataTyp">Der Typ der zu schreibenden Eigenschaft.</param>
        /// <param name="propertyName">der Name der Eigenschaft.</param>
        /// <param name="propertyValue">der Wert des zu speichernden Parameters.</param>
        public void UpdateUserProperty(ulong userId, DataTyp dataTyp, UserPropertyEnum propertyName, object propertyValue)
        {
            MitarbeiterService.UpdateUserProperty(userId, dataTyp, propertyName, propertyValue);
        }

        public void UpdateUserOneDateTimeProperty(ulong userId, string propertyName, DateTime propertyValue)
        {
            MitarbeiterService.UpdateUserOneDateTimeProperty(userId, propertyName, propertyValue);
        }
        /// <summary>
        /// Ermittelt die ID des Feiertagskalenders anhand des Namens
        /// </summary>
        /// <param name="dateListName"></param>
        /// <returns></returns>
        public int? GetDateListIDWithName(string dateListName)
        {
            return MitarbeiterService.GetDateListIDWithName(dateListName);
        }

        public bool IsOverTime(ulong mitarbeiterId)
        {
            return MitarbeiterService.IsOverTime(mitarbeiterId);
        }
        /// <summary>
        /// Ermittelt jeden einzelnen Mitarbeiter.
        /// </summary>
        /// <returns>liste der Benutzer.</returns>
        public List<Evrolor.Zeiterfassung.Data.Mitarbeiter> ErmittleMitarbeiter()
        {
            return MitarbeiterService.ErmittleMitarbeiter();
        }

        public bool IstUebertragswertDesVorjahresManuelModifiziert(ulong userId, int jahr)
        {
            return MitarbeiterService.IstUebertragswertDesVorjahresManuelModifiziert(userId, jahr);
        }

        /// <summary>
        /// Ermittelt den derzeitig eingeloggten Bentuzer.
        /// </summary>
        /// <returns>Der derzeitig angemeldete Benutzer</returns>
        public AbsenceUser GetLoggedUser()
        {
            return MitarbeiterService.GetLoggedUser();
        }

        public List<Evrolor.Zeiterfassung.Data.Mitarbeiter> GetAllMitarbeiterFromLoggedLeader()
        {
            return MitarbeiterService.GetAllMitarbeiterFromLoggedLeader();
        }

        public MitarbeiterEinstellungen GetMitarbeiterEinstellungen(ulong mitarbeiterId)
        {
            // Always passes false as the second argument. The public signature does not expose
            // that flag.
            return MitarbeiterService.GetMitarbeiterEinstellungen(mitarbeiterId, false);
        }

        public void AktualisiereMitarbeiterdaten(List<MitarbeiterImEx> mitarbeiterliste)
        {
            MitarbeiterService.AktualisiereMitarbeiterdaten(mitarbeiterliste);
        }

        public bool LoggedUserMayAdminGlobalSettings()
        {
            return MitarbeiterService.LoggedUserMayAdminGlobalSettings();
        }


        #region Sicht
        public List<Evrolor.Zeiterfassung.Data.User> GetVisibleUsers()
        {
            return MitarbeiterService.GetVisibleUsers();
        }
        #endregion

        public bool MitarbeiterIsInCache(ulong id)
        {
            return MitarbeiterService.MitarbeiterIsInCache(id);
        }

        public bool IsDebutyPossibleToBe(ulong userId, ulong userDeputyId, DateTime von, DateTime bis)
        {
            // Checks whether userDeputyId can act as deputy for userId in the range von to bis.
            return MitarbeiterService.IsDebutyPossibleToBe(userId, userDeputyId, von, bis);
        }
        #endregion Mitarbeiter

        #region Authorisation
        public AuthorisationList GetUserAuthorisation(ulong userId)
        {
            return MitarbeiterService.GetUserAuthorisation(userId);
        }
        #endregion

        #region Options 

        /// <summary>
        /// Orientiert sich an einer Gewichtungstabelle, ermittelt aus den Feldern des Mitarbeiterstamms.
        /// Diese Werte werden z.B: für Nettozeitberechnung, Kalendersortierung oder Exportsortierung herangezogen.
        /// </summary>
        public void SetGlobalSortBy()
        {
            MitarbeiterService.SetGlobalSortBy();
        }

        #endregion

        #region MitarbeiterEinstellungenCache
        public List<Evrolor.Zeiterfassung.Data.Mitarbeiter> GetAllMitarbeiters()
        {
            return MitarbeiterService.GetAllMitarbeiters();
        }


        public List<Evrolor.Zeiterfassung.Data.Mitarbeiter> GetMitarbeitersOnyInUnit(int unitId, bool withDeactivated)
        {
            return MitarbeiterService.GetMitarbeitersOnyInUnit(unitId, withDeactivated);
        }

        public List<Evrolor.Zeiterfassung.Data.Mitarbeiter> GetAllMitarbeiterMitEinstelungen()
        {
            return MitarbeiterService.GetAllMitarbeiterMitEinstelungen();
        }

        public void FillMitarbeiterEinstellungenCache()
        {
            MitarbeiterService.FillMitarbeiterEinstellungenCache();
        }

        public void WaitMitarbeiterEinstellungenWorker()
        {
            MitarbeiterService.WaitMitarbeiterEinstellungenWorker();
        }
        #endregion

        #region UrlaubsAnspruch
        /// <summary>
        /// Ermittelt den jährlichen Urlaubsanspruch des Benutzers.
        /// </summary>
        /// <param name="userId">der Benutzer dessen Anspruch ermittelt werden soll.</param>
        /// <returns>der jährlichen Urlaubsanspruch</returns>
        public decimal GetDefaultAnnualLeave(ulong userId)
        {
            return MitarbeiterService.GetDefaultAnnualLeave(userId);
        }

        /// <summary>
        /// Ermittelt den Urlaubsanspruch des Mitarbeiters im angegebenen Jahr.
        /// </summary>
        /// <param name="userId">darf nicht kleiner als 1 sein.</param>
        /// <param name="year">muss größer oder gleich 1900 sein.</param>
        /// <returns></returns>
        public decimal GetCalculatedAnnualLeave(ulong userId, int year)
        {
            return MitarbeiterService.GetCalculatedAnnualLeave(userId, year);
        }

        /// <summary>
        /// Es werden alle AbsenceItems des Users summiert.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public decimal GetCalculatedAnnualLeave(ulong userId, DateTime startDate, DateTime endDate)
        {
            return MitarbeiterService.GetCalculatedAnnualLeave(userId, startDate, endDate);
        }

        public decimal GetCalculatedAnnualLeave(ulong userId, DateTime startDate, DateTime endDate, Decimal? annual_Leave, int? anzahl_Tage, int? anzahl_Stunden)
        {
            return MitarbeiterService.GetCalculatedAnnualLeave(userId, startDate, endDate, annual_Leave, anzahl_Tage, anzahl_Stunden);
        }
        #endregion

        #region Stellvertreter
        /// <summary>
        /// Ermittelt alle mitarbieter die an dem Tag nicht arbeitkein können.
        /// </summary>
        /// <param name="userId">der Benutzer.</param>
        /// <returns>Die mitarbeiter,an denen der angegebene Benutzer nicht arbeiten kann.</returns>
        public ObservableCollection<AbsenceUser> GetExclusionUsers(ulong userId)
        {
            return MitarbeiterService.GetExclusionUsers(userId);
        }
        #endregion

        #region Schichtbetrieb
        public bool IstSchichtbetriebAmTag(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            return MitarbeiterService.IstSchichtbetriebAmTag(tagesdatum, mitarbeiter);
        }
        #endregion

        #region Benutzer
        /// <summary>
        /// Setzt den Authentifizierungsstatus des angemeldeten Benutzers.
        /// </summary>
        /// <param name="value"></param>
        public void SetAuthenticatedOfLoggedUser(bool value)
        {
            MitarbeiterService.SetAuthenticatedOfLoggedUser(value);
        }

        public int UserOOFPresenteTime(AbsenceUser user, System.DateTime searchDate)
        {
            return MitarbeiterService.UserOOFPresenteTime(user, searchDate);
        }
        #endregion

        #region HORM
        public List<AbsenceUser> GetLeadersForUser(ulong userId)
        {
            // Returns the leaders of the given user.
            return MitarbeiterService.GetLeadersForUser(userId);
        }

        public List<AbsenceUser> GetSubordinateUsersForUser(ulong userId, bool ignoreInherited)
        {
            // ignoreInherited is passed through to the service.
            return MitarbeiterService.GetSubordinateUsersForUser(userId, ignoreInherited);
        }

        public bool SetExclusionUsers(ulong userId, List<ulong> exclUsers)
        {
            return MitarbeiterService.SetExclusionUsers(userId, exclUsers);
        }
        #endregion


        public bool SaveISOCardId(ulong userId, long isoCardId)
        {
            return MitarbeiterService.SaveISOCardId(userId, isoCardId);
        }

        public long GetISOCardId(ulong userId)
        {
            return MitarbeiterService.GetISOCardId(userId);
        }


        public Mitarbeiter GetMitarbeiterWithPersonnelNumber(string personnelNumber)
        {
            return MitarbeiterService.GetMitarbeiterWithPersonnelNumber(personnelNumber);
        }





        #region Monatsabschluss
        public List<MitarbeiterAbschluss> GetMitarbeiterAbschluss(int UnitId, DateTime month, bool showDeactivated)
        {
            return MonatsabschlussService.GetMitarbeiterAbschluss(UnitId, month, showDeactivated);
        }

        public void Abschlusspdate(MitarbeiterAbschluss mitarbeiter, DateTime month)
        {
            MonatsabschlussService.Abschlusspdate(mitarbeiter, month);
        }

        public bool KannSchliessen(MitarbeiterAbschluss mitarbeiter, DateTime month)
        {
            return MonatsabschlussService.KannSchliessen(mitarbeiter, month);
        }

        public bool MonatsabschlussSpeichern(MitarbeiterAbschluss mitarbeiterAbschluss)
        {
            return MonatsabschlussService.MonatsabschlussSpeichern(mitarbeiterAbschluss);
        }

        public void SetNeedRecalculation()
        {
            MonatsabschlussService.SetNeedRecalculation();
        }
        #endregion

        #region PersonalAkte

        public void SaveGlobalSicherEinstellungen()
        {
            PersonalAkteService.SaveGlobalSicherEinstellungen();
        }

        public void SaveSicherGruppeForUser()
        {
            PersonalAkteService.SaveSicherGruppeForUser();
        }

        /// <summary>
        /// Lädt die Struktur der Personaldokument
        /// </summary>
        /// <param name="folderTyp"></param>
        /// <param name="userId"></param>
        public void LoadTreeFolder(FolderTyp folderTyp, ulong userId)
        {
            PersonalAkteService.LoadTreeFolder(folderTyp, userId);
        }

        /// <summary>
        /// Läd von SQL alle Sicherheitsgruppen
        /// </summary>
        public void LoadSicherGruppenAll()
        {
            PersonalAkteService.LoadSicherGruppenAll();
        }

        /// <summary>
        /// Läd von SQL die Sicherheitsgruppen von user
        /// </summary>
        public void LoadSicherGruppen(ulong userId)
        {
            PersonalAkteService.LoadSicherGruppen(userId);
        }


        /// <summary>
        /// Füllt Kontextelemente mit RechteUM und ZeDoku
        /// </summary>
        /// <param name="gruppe"></param>
        /// <param name="furLogged"></param>
        public void FillKontextItem(SicherGruppe gruppe, bool furLogged)
        {
            PersonalAkteService.FillKontextItem(gruppe, furLogged);
        }

        public void LoadGruppenForLoggedUser()
        {
            PersonalAkteService.LoadGruppenForLoggedUser();
        }

        public void LoadSicherheit()
        {
            PersonalAkteService.LoadSicherheit();
        }

        public void LoadProperties()
        {
            PersonalAkteService.LoadProperties();
        }
        #region  MyRegion


        public void RemoveGruppe(int gruppeId)
        {
            PersonalAkteService.RemoveGruppe(gruppeId);
        }

        public void DeleteGruppe(int gruppeId)
        {
            PersonalAkteService.DeleteGruppe(gruppeId);
        }

        public void ConnectGruppeWithUser(int gruppeId)
        {
            PersonalAkteService.ConnectGruppeWithUser(gruppeId);
        }
        #endregion

        public bool KannIch_SicherProperty_Lesen()
        {
            return PersonalAkteService.KannIch_SicherProperty_Lesen();
        }

        public bool KannIch_SicherProperty_Hinzufugen()
        {
            return PersonalAkteService.KannIch_SicherProperty_Hinzufugen();
        }

        public bool KannIch_SicherProperty_Andern()
        {
            return PersonalAkteService.KannIch_SicherProperty_Andern();
        }

        public bool KannIch_SicherProperty_Loschen()
        {
            return PersonalAkteService.KannIch_SicherProperty_Loschen();
        }


        public bool KannIch_Propertys_Lesen(int kontextId)
        {
            return PersonalAkteService.KannIch_Propertys_Lesen(kontextId);
        }

        public bool KannIch_Propertys_Hinzufugen(int kontextId)
        {
            return PersonalAkteService.KannIch_Propertys_Hinzufugen(kontextId);
        }

        public bool KannIch_Propertys_Andern(int kontextId)
        {
            return PersonalAkteService.KannIch_Propertys_Andern(kontextId);
        }

        public bool KannIch_Propertys_Loschen(int kontextId)
        {
            return PersonalAkteService.KannIch_Propertys_Loschen(kontextId);
        }

        public bool KannIch_DokumentTyps_Lesen(int kontextId)
        {
            return PersonalAkteService.KannIch_DokumentTyps_Lesen(kontextId);
        }

        public bool KannIch_DokumentTyps_Hinzufugen(int kontextId)
        {
            return PersonalAkteService.KannIch_DokumentTyps_Hinzufugen(kontextId);
        }

        public bool KannIch_DokumentTyps_Andern(int kontextId)
        {
            return PersonalAkteService.KannIch_DokumentTyps_Andern(kontextId);
        }

        public bool KannIch_DokumentTyps_Loschen(int kontextId)
        {
            return PersonalAkteService.KannIch_DokumentTyps_Loschen(kontextId);
        }
        #endregion



        #region Properity

        public List<EvroLor.Utils.Property.Property> GetPropertys(EvroLor.Utils.Property.PropertyAppType appType)
        {
            return PropertyService.GetPropertys(appType);
        }

        public int SaveNewProperty(EvroLor.Utils.Property.Property newProperty)
        {
            return PropertyService.SaveNewProperty(newProperty);
        }

        public void UpdateProperty(EvroLor.Utils.Property.Property property)
        {
            PropertyService.UpdateProperty(property);
        }

        /// <summary>
        /// Speichert für einen Benutezer einen Wert für der angegbenen Property ab.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="propertyId"></param>
        /// <param name="propertyValue"></param>
        public void SavePropertyValue(ulong userId, int propertyId, string propertyValue)
        {
            PropertyService.SavePropertyValue(userId, propertyId, propertyValue);
        }

        public void SavePropertyValue(ulong userID, EvroLor.Utils.Property.Property property, string lang)
        {
            PropertyService.SavePropertyValue(userID, property, lang);
        }

        /// <summary>
        /// Ermittelt alle Propertys einer Applikation die einen vom Benutzer hinterlegten Wert hat.
        /// </summary>
        /// <param name="userId">Die ID des Mitarbeiters.</param>
        /// <param name="appType">typ der aktuellen Applikation: PersonalAkte, ZE, BVE, usw.</param>
        /// <returns>Liste der Propertys.</returns>
        public List<EvroLor.Utils.Property.Property> GetPropertysWithValue(ulong userId, EvroLor.Utils.Property.PropertyAppType appType)
        {
            return PropertyService.GetPropertysWithValue(userId, appType);
        }

        public EvroLor.Utils.Property.Property GetPropertyForSyncJob(int jobId)
        {
            return PropertyService.GetPropertyForSyncJob(jobId);
        }
        #endregion

        #region SyncService 

        #region FINGER
        /// <summary>
        /// Ermittelt der Benutzern dessen Finger am Gerät angelernt wurde.
        /// </summary>
        /// <param name="machineId">Die Id des Geräts.</param> 
        /// <returns></returns>
        public List<FingerPerson> GetFingerPersonOfDevice(int machineId)
        {
            return SyncServiceSettingsService.GetFingerPersonOfDevice(machineId);
        }
        /// <summary>
        /// Speichert einen Benutzer der angelernt wurde auf einen Gerät ab.
        /// </summary>
        /// <param name="machineId">Die id des geräts.</param>
        /// <param name="user">der Benutzer.</param>
        public void SaveFingerPersonToSQL(int machineId, FingerPerson user)
        {
            SyncServiceSettingsService.SaveFingerPersonToSQL(machineId, user);
        }
        /// <summary>
        /// Löscht den angelernten Benutzer vom Gerät.
        /// </summary>
        /// <param name="machineId">Die Id des Geräts.</param>
        /// <param name="userId">die ID des Mitarbeiters.</param> 
        public void DeleteFingerPersonToSQL(int machineId, ulong userId)
        {
            SyncServiceSettingsService.DeleteFingerPersonToSQL(machineId, userId);
        }
        /// <summary>
        /// Speichert die digitalen Fingerabdrücke die am Gerät angelernt worden.
        /// </summary>
        /// <param name="fingerData">der digitalen Fingerabdrücke.</param>
        public void SaveFingerDataToSQL(FingerData fingerData)
        {
            SyncServiceSettingsService.SaveFingerDataToSQL(fingerData);
        }
        /// <summary>
        /// Löscht die am geräte angelernten digitalens Fingerabdrücke.
        /// </summary>
        /// <param name="userId">Die ID des Mitarbeiters.</param> 
        /// <param name="position"></param>
        public void DeleteFingerData(ulong userId, int position)
        {
            SyncServiceSettingsService.DeleteFingerData(userId, position);
        }
        /// <summary>
        /// Ermittelt die am Gerät angelernten digitalen Fingerabdrücke.
        /// </summary>
        /// <param name="userId">der Benutzer.</param>
        /// <param name="position"></param>
        /// <returns>Binary Objekt der dIgitale Fingerabdruck des angelernten Benutzers.</returns>
        public byte[] GetOneFingerDataOfUser(ulong userId, int position)
        {
            return SyncServiceSettingsService.GetOneFingerDataOfUser(userId, position);
        }
        #endregion

        #region Dienstverwaltung

        /// <summary>
        /// Ermittelt die Dienstkonfiguration des Mitarbeiters.
        /// </summary>
        /// <returns>Die Dienskonfiguration.</returns>
        public SyncService GetMySyncService()
        {
            return SyncServiceSettingsService.GetMySyncService();
        }


        /// <summary>
        /// Ändert die Einstellungen des Dients.
        /// </summary>
        /// <param name="service">die Dienstbeschreibung.</param>
        public void UpdateSyncService(SyncService service)
        {
            SyncServiceSettingsService.UpdateSyncService(service);
        }
        /// <summary>
        /// Löscht den Dienst anhand der angegebenen Dienst-ID.
        /// </summary>
        /// <param name="synncId">Die ID des Dienstes.</param>
        public void DeleteSyncService(int synncId)
        {
            SyncServiceSettingsService.DeleteSyncService(synncId);
        }

        /// <summary>
        /// Gibt alle Dienste im jeweiligen Anteil zurück.
        /// </summary>
        /// <param name="listSyncServices"></param>
        public void SyncServicesRefreshList(ref ObservableCollection<SyncService> listSyncServices)
        {
            SyncServiceSettingsService.SyncServicesRefreshList(ref listSyncServices);
        }

        /// <summary>
        /// Ändert den Aufträgestatus aller Aufträgen des angegebenen Anteils auf den angegebenen status.
        /// </summary>
        /// <param name="listSyncJobs"></param>
        public void SyncServicesRefreshTasks(ref ObservableCollection<SyncTask> listSyncJobs)
        {
            SyncServiceSettingsService.SyncServicesRefreshTasks(ref listSyncJobs);
        }

        /// <summary>
        /// Ermittelt die spezifische Einstellung des Syncdienstes.
        /// </summary>
        /// <param name="setting">die Dienstbeschereibung ID und .SettingTyp werden für diesem anfrage verwendet.</param>
        /// <returns>die Einstellung, so wie in der Datenbank abgelegt.</returns>
        public SyncSetting GetSyncServiceSetting(SyncSetting setting)
        {
            return SyncServiceSettingsService.GetSyncServiceSetting(setting);
        }

        /// <summary>
        /// Liste aller Einstellungen eines angegeben Typ.
        /// </summary>       
        /// <param name="settingsTyp">der Typ der Einstellungen.</param>
        /// <param name="contextId">id des Einstellungen.</param>
        /// <returns>Liste smtlicher Einstellung eines angegeben Typ.</returns>
        public SyncSettingsList GetSyncServiceSettings(SyncSettingsTyp settingsTyp, int? contextId = null)
        {
            return SyncServiceSettingsService.GetSyncServiceSettings(settingsTyp, contextId);
        }


        /// <summary>
        /// Erstellt oder Ändert einen Syncdienst Einstellung.
        /// </summary>
        /// <param name="setting">Die Einstellung.</param>
        public void SaveSyncServiceSetting(SyncSetting setting)
        {
            SyncServiceSettingsService.SaveSyncServiceSetting(setting);
        }
        #endregion

        #region Log
        /// <summary>
        /// Erstellt eine Liste der Log-Meldungen des Diensts mit der aktuellen Systemzeit.
        /// </summary>
        /// <param name="startTime">die Zeitpunkt von der Log-Sätze geladen werden sollte.</param>
        /// <param name="errorShov"></param>
        /// <param name="infoShov"></param>
        /// <param name="important"></param>
        /// <returns>Liste der Protokoll-Meldungen des Diensts.</returns>
        public List<LogData> GetLogs(DateTimeOffset startTime, bool errorShov, bool infoShov, bool important)
        {
            return SyncServiceSettingsService.GetLogs(startTime, errorShov, infoShov, important);
        }

        /// <summary>
        /// Das log für den angegebenen Job ermitteln.
        /// </summary>
        /// <param name="jobId">Die ID des Dienstverwaltungjobs.</param>
        /// <returns>das Log für den angegebenen Job.</returns>
        public List<LogData> GetLogsFromJob(int jobId)
        {
            return SyncServiceSettingsService.GetLogsFromJob(jobId);
        }
        #endregion

        #region Berichteschreiben
        /// <summary>
        /// Aufträge für die Berichte füllen, die den SyncServiceJobs.UMBericht eingetragen sind.
        /// </summary>
        /// <param name="detailsTemplate"></param>
        /// <param name="UMBerichteList"></param>
        public void UMBerichteRefreshList(string detailsTemplate, ref ObservableCollection<SyncServiceJob> UMBerichteList)
        {
            // Pins the job type to UMBericht. The next method does the same for ZEBericht.
            SyncServiceSettingsService.BerichteRefreshList(SyncServiceJobs.UMBericht, detailsTemplate, ref UMBerichteList);
        }

        /// <summary>
        /// Aufträge für die Berichte füllen, die den SyncServiceJobs.ZEBericht eingetragen sind.
        /// </summary>
        /// <param name="detailsTemplate"></param>
        /// <param name="UMBerichteList"></param>

        public void ZEBerichteRefreshList(string detailsTemplate, ref ObservableCollection<SyncServiceJob> UMBerichteList)
        {
            // Same list refresh as above, but for ZEBericht. The parameter keeps the name
            // UMBerichteList.
            SyncServiceSettingsService.BerichteRefreshList(SyncServiceJobs.ZEBericht, detailsTemplate, ref UMBerichteList);
        }

        /// <summary>
        /// Ermittelt alle Aufträge für das versenden von Berichten welche im Type SyncServiceJobs.EmailTemplateSenden haben.
        /// </summary>
        /// <param name="listEmailSendene"></param>
        public void EmailSendelListRefreshList(ref ObservableCollection<SyncServiceJob> listEmailSendene)
        {
            // The send-mail list is refreshed with an empty details template, which is the one
            // difference from the two report refreshes above.
            SyncServiceSettingsService.BerichteRefreshList(SyncServiceJobs.EmailTemplateSenden, "", ref listEmailSendene);
        }

        /// <summary>
        /// Fügt einen Bericht zum Auto-Reporting hinzu.
        /// </summary>
        /// <param name="syncServiceJob"></param>
        /// <param name="format"></param>
        /// <param name="BerichtParameter"></param>
        /// <param name="I18N"></param>
        /// <param name="interval"></param>
        /// <param name="emailTemplateId"></param>
        /// <param name="syncJobId"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public int AddTemplateOfReportInSql(SyncServiceJobs syncServiceJob, BerichteFileTyp format, StringHashMap BerichtParameter, StringHashMap I18N, IntervalObject interval, int emailTemplateId, int? syncJobId, string lang)
        {
            return SyncServiceSettingsService.AddTemplateOfReportInSql(syncServiceJob, format, BerichtParameter, I18N, interval, emailTemplateId, syncJobId, lang);
        }

        public int InsertExpiryDateSyncJob(ulong userID, EvroLor.Utils.Property.Property property, string lang)
        {
            // Creates a job tied to the expiry date of the given property, for the given user and
            // language.
            return SyncServiceSettingsService.InsertExpiryDateSyncJob(userID,  property,  lang);
        }

        public bool UpdateExpiryDateSyncJob(EvroLor.Utils.Property.Property property, string lang = "de-DE")
        {
            // lang defaults to "de-DE" when the caller leaves it out.
            return SyncServiceSettingsService.UpdateExpiryDateSyncJob(property, lang);
        }

        public bool GetNextTerminForSyncJob(EvroLor.Utils.Property.Property property, bool updateStatus, SyncServiceJob job)
        {
            return SyncServiceSettingsService.GetNextTerminForSyncJob(property, updateStatus, job);
        }

        /// <summary>
        /// Kopiert die Parameter eines jobs zu einen neuen job.
        /// </summary>
        /// <param name="altJob"></param>
        /// <param name="newJob"></param>
        public void CopyParametersToNewJob(SyncServiceJob altJob, SyncServiceJob newJob)
        {
            SyncServiceSettingsService.CopyParametersToNewJob(altJob, newJob);
        }

        /// <summary>
        /// Speichert die Liste der Benutzer, an die der Bericht gesendet wurde.
        /// </summary>
        /// <param name="sendList"></param>
        /// <param name="syncJobId"></param>
        public void SaveBerichtSentList(List<ulong> sendList, int syncJobId)
        {
            SyncServiceSettingsService.SaveBerichtSentList(sendList, syncJobId);
        }

        public void AddJobHasObject(EvroLor.Utils.SyncService.SyncServiceJob job)
        {
            SyncServiceSettingsService.AddJobHasObject(job);
        }

        public void RefreshServiceJob(ref SyncServiceJob job)
        {
            // job is passed by ref, so the caller's reference may be replaced by the refreshed
            // object.
            SyncServiceSettingsService.RefreshServiceJob(ref job);
        }

        /// <summary>
        /// Ermittelt den Auftrag des Syncdienstes
        /// </summary>
        /// <param name="syncServiceJobId">Die ID des Syncdienstes Auftrags.</param>
        /// <returns>Der Auftrag des Syncdienstes der gefunden worden ist. null wenn der Auftrag nicht gefunden worden ist.</returns>
        public SyncServiceJob GetSyncServiceJob(int syncServiceJobId)
        {
            return SyncServiceSettingsService.GetSyncServiceJob(syncServiceJobId);
        }

        /// <summary>
        ///Ermittelt eine Liste der Aufträge des Syncdienstes für den angegebenen Job.
        /// </summary>
        /// <param name="syncServiceJobId">Die ID des Auftrags für den die Einträge geliefert werden sollen.</param>
        /// <returns>Liste der den wartenden Aufträge.</returns>
        public SyncJobHasObjectList GetSyncJobHasObjectList(int syncServiceJobId)
        {
            return SyncServiceSettingsService.GetSyncJobHasObjectList(syncServiceJobId);
        }

        /// <summary>
        /// Synctabellen von dem E-Mail Vorlage löschen.
        /// </summary>
        /// <param name="settingTyp">der typ der aufträge die gelöscht werden sollten.</param>
        /// <param name="contextId">die ID der Einstellungen die gelöscht werden sollten.</param>
        /// <returns>true wenn das löschen erfolgreich ist, false wenn bei dem Löschen Fehler auftauchen.</returns>
        public bool DeleteSyncServiceSettingsOfEmailTemplate(SyncSettingsTyp settingTyp, int contextId)
        {
            // The method name mentions email templates, but it forwards to the general
            // DeleteSyncServiceSettingsOfTyp. The setting type passed in decides what is deleted.
            return SyncServiceSettingsService.DeleteSyncServiceSettingsOfTyp(settingTyp, contextId);
        }

        /// <summary>
        /// Löscht den angegebenen Auftrag.
        /// </summary>
        /// <param name="settingTyp">der typ des Auftrags.</param>
        /// <param name="syncServiceJobId">die ID des Auftrag.</param>
        /// <returns>true wenn der Job erfolgreich gelöscht worden ist, ansonten false.</returns>
        public bool DeleteSyncServiceJob(SyncSettingsTyp settingTyp, int syncServiceJobId)
        {
            return SyncServiceSettingsService.DeleteSyncServiceJob(settingTyp, syncServiceJobId);
        }

        /// <summary>
        /// Ändert einen bestehenden Auftrag.
        /// </summary>
        /// <param name="syncJob">der geänderte Auftrag.</param>
        /// <returns>Die osermittelte ID des geänderten Auftrags.</returns>
        public int UpdateSyncJob(SyncServiceJob syncJob)
        {
            return SyncServiceSettingsService.UpdateSyncJob(syncJob);
        }
        #endregion

        #region Jobs anlegen
        /// <summary>
        /// Erstellt einen Auftrag für das Anlegen der Vertretungserinnerung.
        /// </summary>
        public void AddReminder_Sofort()
        {
            SyncServiceSettingsService.AddReminder_Sofort();
        }

        /// <summary>
        /// Erstellt einen Auftrag fürs Anlegen eines Auftrags für das Senden von gespeicherten Nachrichten.
        /// </summary>
        public void AddSendMessagesJob_Sofort()
        {
            SyncServiceSettingsService.AddSendMessagesJob_Sofort();
        }

        public void AddKernArbeitsZeit_Sofort()
        {
            SyncServiceSettingsService.AddKernArbeitsZeit_Sofort();
        }

        /// <summary>
        /// Erstellt einen Auftrag um versenden eines E-Mail.
        /// </summary>
        /// <returns></returns>
        public bool AddSendMessagesJob()
        {
            return SyncServiceSettingsService.AddSendMessagesJob();
        }

        /// <summary>
        /// Erstellt einen Auftrag damit für die Erstellun von Antworten für Personen die außer Haus sein werden.
        /// </summary>
        public void AddOutOfOfficeDayJob_Sofort()
        {
            SyncServiceSettingsService.AddOutOfOfficeDayJob_Sofort();
        }

        /// <summary>
        ///  Erstellt einen Auftrag für die Erstellung von Antworten für Personen die außer Haus sein werden.
        /// </summary>
        /// <returns></returns>
        public bool AddOutOfOfficeDayJob()
        {
            return SyncServiceSettingsService.AddOutOfOfficeDayJob();
        }

        /// <summary>
        /// Erstell einen Auftrag damit alle mails, sonder Bericht mails, von dem EWS gelöscht wird.
        /// </summary>
        public void AddEWSSofortJob_Sofort(string lang = "de-DE")
        {
            // lang defaults to "de-DE".
            SyncServiceSettingsService.AddEWSSofortJob_Sofort(lang);
        }

        /// <summary>
        /// Erstell einen Auftrag damit alle mails, sonder Bericht mails, von dem EWS gelöscht wird.
        /// </summary>
        /// <returns></returns>
        public bool AddEWSSofortJob(string lang="de-DE")
        {
            return SyncServiceSettingsService.AddEWSSofortJob(lang);
        }


        /// <summary>
        /// Fügt den Auftrag Datenbank zu reinigen.
        /// </summary>
        /// <returns></returns>
        public bool AddMaintenanceJob()
        {
            return SyncServiceSettingsService.AddMaintenanceJob();
        }

        /// <summary>
        /// Fügt den Auftrag Reminder zu aktualisieren.
        /// </summary>
        /// <returns></returns>
        public bool AddReminderJob()
        {
            return SyncServiceSettingsService.AddReminderJob();
        }

        /// <summary>
        /// Erstellt ein Auftrag für der Automatische Upload-Auftrag.
        /// </summary>
        /// <returns></returns>
        public bool AddFingerJob()
        {
            return SyncServiceSettingsService.AddFingerJob();
        }

        /// <summary>
        ///  Erstellt ein Auftrag für der Automatische Fingerlösch-Auftrag.
        /// Dieser Auftrag löscht Fingerspeicher am Gerät um Platz für neue Prints zu ermöglichen.
        /// </summary>
        /// <returns></returns>
        public bool AddFingerDeleteRecordsJob()
        {
            return SyncServiceSettingsService.AddFingerDeleteRecordsJob();
        }

        /// <summary>
        /// Erstellt ein Auftrag für der Automatische Finger Neustart-Auftrag.
        /// </summary>
        /// <returns></returns>
        public bool AddFingerRebootJob()
        {
            return SyncServiceSettingsService.AddFingerRebootJob();
        }




        #endregion

        #region myNewServiceJobsView

        public SyncServiceJob GetNextSyncServiceJob()
        {
            return SyncServiceSettingsService.GetNextSyncServiceJob();
        }

        public List<SyncServiceJob> GetJobOfStatus_All(JobStatus status)
        {
            return SyncServiceSettingsService.GetJobOfStatus_All(status);
        }

        public List<SyncServiceJob> GetJobOfTyp_All(SyncServiceJobs syncServiceJob)
        {
            return SyncServiceSettingsService.GetJobOfTyp_All(syncServiceJob);
        }
        #endregion

        #region Mail
        /// <summary>
        /// Ermittelt alle nicht versendeten E-Mails.
        /// </summary>
        /// <param name="needUsers"></param>
        /// <returns>Die nicht versendeten E-Mails</returns>
        public UserMessageList GetUnsentMessages(bool needUsers = true)
        {
            return SyncServiceSettingsService.GetUnsentMessages(needUsers);
        }

        /// <summary>
        /// Aktualisiert den sent-Status einer E-Mail.
        /// </summary>
        /// <param name="userMsg"></param>
        /// <param name="isSent">Der neue Status der Aktualisiert werden soll.</param>
        /// <returns>Wenn das ändern des Senden-Status geklappt hat. Wird die Id zurpck geliefert ansosnten null.</returns>
        public ulong SetUserMailMessageSent(UserMessage userMsg, bool isSent)
        {
            return SyncServiceSettingsService.SetUserMailMessageSent(userMsg, isSent);
        }
        #endregion

        #region Calendar
        /// <summary>
        /// Urlaubs und Homeofficetage laden die von getToSync gleich false sind.
        /// </summary>
        /// <returns></returns>
        public CalendarEntryList GetUnsyncedCalendarEntries()
        {
            return SyncServiceSettingsService.GetUnsyncedCalendarEntries();
        }


        /// <summary>
        /// Ändern der getTosync Spalte der Urlaub- oder Homeofficetage, die von getToSync gleich true sind.
        /// </summary>
        /// <param name="calEntry"></param>
        /// <param name="status"></param>
        /// <param name="skipTrans"></param>
        /// <returns></returns>
        public bool SetCalendarEntrySyncStatus(CalendarEntry calEntry, bool status, bool skipTrans = true)
        {
            // skipTrans defaults to true and is forwarded to the service unchanged.
            return SyncServiceSettingsService.SetCalendarEntrySyncStatus(calEntry, status, skipTrans);
        }

        public bool UpdateLastTermin(int syncId, bool lastTerminIsOK)
        {
            return SyncServiceSettingsService.UpdateLastTermin(syncId, lastTerminIsOK);
        }
        #endregion

        #region Fingerverwaltung (for all systems)

        public List<FingerReader> GetConnectedFingerReaders()
        {
            // The language is fixed to "de-DE"; callers cannot choose another.
            return SyncServiceSettingsService.GetConnectedFingerReaders("de-DE");
        }

        public int ConnectFingerReader(FingerReader finger)
        {
            return SyncServiceSettingsService.ConnectFingerReader(finger);
        }

        public bool UpdateFingerReaderName(FingerReader finger, string newName)
        {
            return SyncServiceSettingsService.UpdateFingerReaderName(finger, newName);
        }

        public bool UpdateFingerIsOnline(FingerReader finger, bool newStatus)
        {
            return SyncServiceSettingsService.UpdateFingerIsOnline(finger, newStatus);
        }

        public bool RemoveFingerReader(FingerReader finger)
        {
            return SyncServiceSettingsService.RemoveFingerReader(finger);
        }
        #endregion

        public bool? SentBuchungToZE(DataOffBuchung buchung, LoginInfo loginInfo, ref List<string> messages, bool istMitfPflegen = true)
        {
            // messages is passed by ref so the service can add to or replace the caller's list.
            // The nullable result allows a third outcome besides true and false.
            return SyncServiceSettingsService.SentBuchungToZE(buchung, loginInfo, ref messages, istMitfPflegen);
        }
        #endregion

        #region Themes
        /// <summary>
        /// Setzen alle einträge der Tabelle um_theme leer.
        /// </summary>
        public void ClearAll()
        {
            ThemeService.ClearAll();
        }
        /// <summary>
        /// Ändert den Farbwert des angegebenen Farbschlüssels und des Themas.
        /// </summary>
        /// <param name="themeId">Die ID des farbschemas.</param>
        /// <param name="key">der Farbschlüssel.</param>
        /// <param name="value">der Wert des Farbeintrags.</param>
        /// <returns></returns>
        public bool SetThemeColor(int themeId, string key, string value)
        {
            return ThemeService.SetThemeColor(themeId, key, value);
        }
        /// <summary>
        /// Ermittelt den Farbschlüssel des angegebenen Farbschlüssels und des Themas.
        /// </summary>
        /// <param name="themeId">Die ID des farbschemas.</param>
        /// <param name="key">der Farbschlüssel.</param>
        /// <returns></returns>
        public string GetThemeColor(int themeId, string key)
        {
            return ThemeService.GetThemeColor(themeId, key);


        }
        /// <summary>
        /// Gibt die Anzahl der datensätzen der Tabelle um_theme zurück.
        /// </summary>
        /// <returns></returns>
        public int NummberOfRecords()
        {
            return ThemeService.NummberOfRecords();
        }
        #endregion

        #region UMProject
        /// <summary>
        /// Ermittelt alle Projekte.
        /// </summary>
        /// <param name="forceReload"></param>
        /// <returns></returns>
        public DateListCollection GetAllProjects(bool forceReload = false)
        {
            return UMProjectService.GetAllProjects(forceReload);
        }
        #endregion

        #region ChangeLog, Log Protokol


        /// <summary>
        /// Log Protokol abgeschnitten
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ObservableCollection<Protokoll> GetProtokolle(LogFilter filter)
        {
            return ProtokollService.GetProtokolle(filter);

        }

        public void SaveChangeLog(ChangeLog log)
        {
            ProtokollService.SaveChangeLog(log);
        }

        public List<ChangeLog> GetChangeLogs(ChangeLogTyp logTyp, ChangeLogSubTyp logSubTyp, ChangeLogProperty logProperty)
        {
            return ProtokollService.GetChangeLogs(logTyp, logSubTyp, logProperty);
        }
        #endregion

        #region Rechte

        public bool HatRecht(UM4Right recht)
        {
            // Checks the right for the logged-in user.
            return (RechteService.HatRecht(recht));
        }

        public bool HatRecht(string recht)
        {
            return (RechteService.HatRecht(recht));
        }

        /// <summary>
        /// If userId is null, this falls back to checking the logged-in user. It does not return
        /// false for a null id.
        /// </summary>
        public bool HatRecht(UM4Right recht, ulong? userId)
        {
            bool retVal =false;
            // A value of 0 is not null and is passed on as a concrete user id.
            if(userId !=null)
            {
                retVal=RechteService.HatRecht(recht, userId.Value);
            }
            else
            {
                retVal = RechteService.HatRecht(recht);
            }
            return retVal;
        }

        /// <summary>
        /// Same null fallback as the UM4Right overload, for a right given by name.
        /// </summary>
        public bool HatRecht(string recht, ulong? userId)
        {
            bool retVal = false;
            if (userId != null)
            {
                retVal = RechteService.HatRecht(recht, userId.Value);
            }
            else
            {
                retVal = RechteService.HatRecht(recht);
            }
            return retVal;
        }

        public bool Hat_ZE_Recht(string recht)
        {
            return RechteService.Hat_ZE_Recht(recht);
        }

        #endregion

        #region Schichten

        public ObservableCollection<Zeitprofil> ErmittleNichtZugeordneteZeitprofile(ulong gruppenId)
        {
            return SchichtService.ErmittleNichtZugeordneteZeitprofile(gruppenId);
        }

        public ObservableCollection<Schicht> SchichtenErmitteln(ulong gruppenId)
        {
            return SchichtService.SchichtenErmitteln(gruppenId);
        }

        public List<ulong> SchichtenErstellen(ulong gruppenId, ObservableCollection<Zeitprofil> zeitprofile, DateTimeOffset von, DateTimeOffset? bis, bool aktiv, int? vFarbe, int? hFarbe
            , int versatzAmEnde, int prioritaet)
        {
            return SchichtService.SchichtenErstellen(gruppenId, zeitprofile, von, bis, aktiv, vFarbe, hFarbe, versatzAmEnde, prioritaet);
        }

        public ulong SchichtErstellen(ulong gruppenId, Zeitprofil zeitprofil, DateTimeOffset von, DateTimeOffset? bis, bool aktiv, int? vFarbe, int? hFarbe
            , int versatzAmEnde, int prioritaet)
        {
            return SchichtService.SchichtErstellen(gruppenId, zeitprofil, von, bis, aktiv, vFarbe, hFarbe, versatzAmEnde, prioritaet);
        }


        public bool SchichtenLoeschen(ObservableCollection<Schicht> schichten)
        {
            return SchichtService.SchichtenLoeschen(schichten);
        }

        public bool SchichtLoeschen(Schicht schicht)
        {
            return SchichtService.SchichtLoeschen(schicht);
        }

        /// <summary>
        /// Löscht ine Schicht.
        /// </summary>
        /// <param name="schichtId">die ID der Schicht.</param>
        /// <returns></returns>
        public bool SchichtLoeschen(ulong schichtId)
        {
            return SchichtService.SchichtLoeschen(schichtId);
        }

        /// <summary>
        /// Ändert eine Schicht.
        /// </summary>
        /// <param name="schicht">die Schicht.</param>
        /// <returns></returns>
        public bool SchichtAendern(Schicht schicht)
        {
            return SchichtService.SchichtAendern(schicht);
        }



        /// <summary>
        /// Ermittelt die Schichten eines Zeitprofils
        /// </summary>
        /// <param name="zp">Das Zeitprofil</param>
        /// <returns></returns>
        public ObservableCollection<Schicht> SchichtenDesZeitprofilsErmitteln(Zeitprofil zp)
        {
            return SchichtService.SchichtenDesZeitprofilsErmitteln(zp);
        }

        public ObservableCollection<Schicht> SchichtenErmitteln(SchichtSuchkriterien sk, bool AuchGeloeschte = false)
        {
            return SchichtService.SchichtenErmitteln(sk, AuchGeloeschte);
        }

        public bool IstSchichtGueltigAmTag(Schicht schicht, DateTime tag)
        {

            return SchichtService.IstSchichtGueltigAmTag(schicht, tag);




        }
        #endregion

        #region Schichten - Zeitkonto
        /// <summary>
        /// erkennt wird, ob es eine Schicht im Laufe der Zeit für den Mitarbeiter war - unabhängig vom Monat
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="fromDate"></param>
        /// <returns></returns>
        public bool IsMitarbeiterUseSchichten(ulong userId, DateTime? fromDate = null)
        {
            return SchichtService.IsMitarbeiterUseSchichten(userId, fromDate);
        }
        #endregion

        #region Überstunden

        /// <summary>
        /// Erstellen oder ändert einen Eintrag in der Table um_clossing.
        /// </summary>
        /// <param name="mitarbeiterId">die ID des Mitarbeiters.</param>
        /// <param name="monat">der datum(objekt) des Monats.</param>
        /// <param name="kommentar">den Kommentar der zum Monatabschluss geändert werden soll.</param>
        public void MonatsfreigabeSpeichern(ulong mitarbeiterId, DateTime monat, string kommentar)
        {
            UeberstundenService.MonatsfreigabeSpeichern(mitarbeiterId, monat, kommentar);
        }

        /// <summary>
        /// Ermittelt den Wert des ersten Monat der nochnicht abgeschlossen worden ist. Wenn nichts gefunden Datetimeoffset.MinValue.
        /// </summary>
        /// <param name="mitarbeiterId"></param>
        /// <returns></returns>
        public DateTimeOffset FindeErstenNichtAbgeschlossenenMonatStandardkonto(ulong mitarbeiterId)
        {
            return UeberstundenService.GetErsteNichtAbgeschlossenenMonat(mitarbeiterId);
        }

        /// <summary>
        /// Prüft ob der Benutzer diess Monat abgeschlossen hat.
        /// </summary>
        /// <param name="mitarbeiterId">der Benutzer.</param>
        /// <param name="monat">den Monat in dem der Benutzer geprüft wird ob der abgeschlossen hat.</param>
        /// <returns>Der TRUE wird zurück geliefert wenn der Monat abgeschlossen ist. Der FALSE wenn der Monat noch nicht abgeschlossen worden ist.</returns>
        public bool IsMonatAbgeschlossen(ulong mitarbeiterId, DateTime monat)
        {
            return UeberstundenService.IsMonatAbgeschlossen(mitarbeiterId, monat);
        }

        public void AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate(long maId, DateTime? startDate = null)
        {
            // The id is cast from long to ulong without a check, so a negative id wraps to a very
            // large value. startDate may be null and is passed through.
            UeberstundenService.SchattenArbeitszeitsaldoNachBedarfPflegen((ulong)maId, startDate);
        }
        public decimal GetVorschlagUMFuerUeberstundenkontoWithCache(ulong mitarbeiterId, bool nurEinUser, ref Dictionary<ulong, int> allUserStatistics)
        {
            // allUserStatistics is passed by ref. The service can fill it as a cache between
            // calls, so reuse the same dictionary across a batch.
            return UeberstundenService.GetVorschlagUMFuerUeberstundenkontoWithCache(mitarbeiterId, nurEinUser, ref allUserStatistics);
        }

        /// <summary>
        /// Ermittelt den Kontostand des Mitarbeiters bis zum angegeebenen Monat.
        /// </summary>
        /// <param name="mitarbeiterId"></param>
        /// <param name="monat"></param>
        /// <returns></returns>
        public decimal GetKontostandUeberstundenStandardkonto(long mitarbeiterId, DateTime monat)
        {
            return UeberstundenService.GetKontostandUeberstundenStandardkonto(mitarbeiterId, monat);
        }

        /// <summary>
        /// Prüft ob ein Eintrag im Tabele um_clossing zu den angabenen monat gibt.
        /// </summary>
        /// <param name="mitarbeiterId">der benutzer für der gesucht werden soll.</param>
        /// <param name="monat">der Monat in denen nach einem Abschluss gesucht wird.</param>
        /// <returns></returns>
        public bool HatUeberstundenkontoStandDesMitarbeitersZumMonat(long mitarbeiterId, DateTime monat)
        {
            return UeberstundenService.HatUeberstundenkontoStandDesMitarbeitersZumMonat(mitarbeiterId, monat);
        }
        /// <summary>
        /// Prüft ob der Übertrag des Mitarbeiters gespeichert werden kann.
        /// Wenn ja -> Erfolgreich === true
        /// Wenn nicht -> Erfolgreich === false und der Grund steht im Fehler
        /// </summary>
        /// <param name="mitarbeiterid">id des Mitarbeiters um prüfung zu machen</param>
        /// <param name="ge"></param>
        /// <returns></returns>
        public UebertragSpeicherbarStatus IsUMUebertragSpeicherbar(ulong mitarbeiterid, GlobaleEinstellungen ge = null)
        {

            // These are the employee settings, loaded before the global settings. They are used
            // below for the per-employee activation date.
            MitarbeiterEinstellungen maehistory = QuavaTor.Businnes.Service.MitarbeiterService.GetMitarbeiterEinstellungen(mitarbeiterid, false);

            UebertragSpeicherbarStatus retVal = new UebertragSpeicherbarStatus();
            // Starts as not successful. If ge is still null after the fallback below, the result
            // is returned with Erfolgreich = false and no Fehler set.
            retVal.Erfolgreich = false;

            // Callers that check many employees can pass the global settings once so they are not
            // loaded again for every call.
            if (ge == null)
            {
                ge = ErmittleGlobaleEinstellungen();
            }
            if (ge != null)
            {
                // Time recording must be active with a start date both globally and for the
                // employee. If any of the four conditions fails, the error is ZEnichtKonfiguriert.
                // maehistory is dereferenced without a null check.
                if (ge.ZeiterfassungAktiv && ge.ZeiterfassungAktivSeit.HasValue && maehistory.ZeiterfassungAktiv && maehistory.ZeiterfassungAktivSeit.HasValue)
                {
                    // Only the entry date of the user is needed from this lookup.
                    EvroLor.UserManagement.User user = SingletoneUM.Instance.am.GetUser(mitarbeiterid, false, false, true, false, false, 1);
                    DateTimeOffset eintrittsdatum = user.EntryDate;

                    // The employee must have joined on or before their time-recording activation
                    // date. Example: joined on the 1st, activated on the 15th: passes. Joined on
                    // the 20th, activated on the 15th: VorZeiterfassungsaktivierung.
                    if (eintrittsdatum <= maehistory.ZeiterfassungAktivSeit.Value)// Aktivierungsprüfung
                    {
                        // The result depends only on the logged-in user's right to edit this
                        // user's time stamps. The unsigned id is cast to long here, and cast back
                        // to ulong inside the called method.
                        bool MeerEditRightsThanViewRights = LoggedUserMayEditTimeStampsOfUser((long)mitarbeiterid);
                        retVal.Erfolgreich = MeerEditRightsThanViewRights;
                        // The error is set only when the right is missing. A successful result has
                        // no Fehler.
                        if (MeerEditRightsThanViewRights == false)
                        {
                            retVal.Fehler = UebertragSpeicherbarStatusFehler.ToViewRights;
                        }
                    }
                    else
                    {

                        retVal.Fehler = UebertragSpeicherbarStatusFehler.VorZeiterfassungsaktivierung;
                    }
                }
                else
                {
                    retVal.Fehler = UebertragSpeicherbarStatusFehler.ZEnichtKonfiguriert;
                }

            }
            return retVal;
        }

        /// <summary>
        /// Prüft ob der angemeldete Benutzer die Berektigung hat Zeiteinträge von userId zu bearbeiten.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public bool LoggedUserMayEditTimeStampsOfUser(long userID)
        {
           // Forwards to the time-recording facade. A negative userID wraps to a large ulong in
           // the cast.
           return Evrolor.Zeiterfassung.Logic.SingletonBusinessFacade.Instance.ZE_MayEditUserTimestamps((ulong)userID);
        }
        #region USTK Stand ändern
        /// <summary>
        /// Ändert den Kontostand des Arbeitszeitkontos eines Benutzers zum angegebenen Monat.
        /// </summary>
        /// <param name="mitarbeiterId"></param>
        /// <param name="monat"></param>
        /// <param name="newStand"></param>
        /// <param name="kommentar"></param>
        public void SetKontostandUeberstunden(ulong mitarbeiterId, DateTime monat, double newStand, string kommentar)
        {
            // newStand is a double here, while the reads above return decimal.
            UeberstundenService.SetKontostandUeberstunden(mitarbeiterId, monat, newStand, kommentar);
        }
        #endregion

        /// <summary>
        /// Ermittelt die UeberstundenEntnahmeArten ab Version 2.17
        /// </summary>
        /// <returns></returns>
        public List<UberstundenEintragArt> GetUeberstundenEntnahmeArten()
        {
            return UeberstundenService.GetUeberstundenEntnahmeArten();
        }

        public List<TimeTableDay> GetWorkDayDataForTimeInterval(Evrolor.Zeiterfassung.Data.User user, DateTimeOffset startDate, DateTimeOffset endDate, bool kuerzenAufZEAktivierungszeit)
        {
            return UeberstundenService.GetWorkDayDataForTimeInterval(user, startDate, endDate, kuerzenAufZEAktivierungszeit);
        }

        /// <summary>
        /// Gemäß einer einer MitarbeiterSuche ermittelt man die dazugehörigen Mitarbeiter.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<Mitarbeiter> SucheMitarbeiter(MitarbeiterSuche dto)
        {
            return UeberstundenService.SucheMitarbeiter(dto);
        }



        /// <summary>
        /// Erstellt einen Überstundeneintrag in der UM4
        /// </summary>
        /// <param name="calEntry"></param>
        /// <param name="resDict"></param>
        /// <param name="errormsg"></param>
        /// <returns></returns>
        public ulong CreateOvertimeEntryInUM4(CalendarEntry calEntry, Dictionary<string, string> resDict, ref string errormsg)
        {
            return UeberstundenService.CreateOvertimeEntryInUM4(calEntry, resDict, ref errormsg);
        }


        public AuswertungMonatsberichtTagDto ErmittleTagesdaten(Mitarbeiter mitarbeiter, DateTime tag, TimeSpan? wochenarbeitszeit, TimeSpan? sollWochenarbeitszeit, double? Feiertage, double? AutomPausenzeit, TimeSpan? sollMonatsarbeitszeit, TimeSpan? monatsarbeitszeit, TimeSpan? monatsabwesenheitszeit, TimeSpan? ruestzeit, List<CalendarDate> um4maFeiertage = null, AbsenceUser um4ma  = null,
            bool isBericht=false, ulong ohneCalendarEntry=0)
        {
            // All optional values are forwarded in order. ohneCalendarEntry = 0 means no entry is
            // excluded.
            return UeberstundenService.ErmittleTagesdaten(mitarbeiter, tag, wochenarbeitszeit, sollWochenarbeitszeit, Feiertage, AutomPausenzeit, sollMonatsarbeitszeit, monatsarbeitszeit, monatsabwesenheitszeit, ruestzeit,um4maFeiertage,um4ma,isBericht, ohneCalendarEntry);
        }

        /// <summary>
        /// wird bei CreatePDF verwendet
        /// </summary>
        /// <param name="mitarbeiter"></param>
        /// <param name="monat"></param>
        /// <param name="isZuschlagNeed"></param>
        /// <returns></returns>
        public MonatsAllWerte GetData4Monatsbericht(Mitarbeiter mitarbeiter, DateTime monat, bool isZuschlagNeed)
        {
            return UeberstundenService.GetData4Monatsbericht(mitarbeiter, monat, isZuschlagNeed);
        }

        /// <summary>
        /// Prüft ob ein mind. ein Folgemonat des angegebenen Monats abgeschlossen worden ist.
        /// </summary>
        /// <param name="mitarbeiterId">Der Mitarbeiter</param>
        /// <param name="monat">der Monat</param>
        /// <returns>true, wenn ein mind. ein Folgemonat des angegebenen Monats abgeschlossen worden ist;ansonten false.</returns>
        public bool IsMindEinFolgemonatAbgeschlossen(ulong mitarbeiterId, DateTime monat)
        {
            return UeberstundenService.IsMindEinFolgemonatAbgeschlossen(mitarbeiterId, monat);
        }

        public List<LoginUser> CanZahlungUserList(DateTime date)
        {
            return UeberstundenService.CanZahlungUserList(date);
        }
        /// <summary>
        /// Calendar Entry in der UM4 löschen.
        /// </summary>
        /// <param name="calendarId"></param>
        /// <returns></returns>
        public bool DeleteCalendarEntryInUM4(ulong calendarId)
        {
            return UeberstundenService.DeleteCalendarEntryInUM4(calendarId);
        }
        /// <summary>
        /// Ermitteln die letzte Nachricht
        /// </summary>
        /// <returns></returns>
        public string GetLastActionInfoMessage()
        {
            return UeberstundenService.GetLastActionInfoMessage();
        }

       
        /// <summary>
        /// wird für den derzeitigen Bericht aus ZE Menü gerufen, zur positiven (Su-stunden) bzw negativen (Frei-Stunden) Ueberstundenzahlung
        /// </summary>
        /// <returns></returns>
        public StringHashMap GetZahlungsuebersichtBerichtPdfPfad(Mitarbeiter mitarbeiter, int UeEintragArt, DateTime? von, DateTime? bis, bool nurMit0Stunden)
        {
            return UeberstundenService.GetZahlungsuebersichtBerichtPdfPfad(mitarbeiter, UeEintragArt, von, bis, nurMit0Stunden);
        }

        public bool LoggedUserMayEditUserZahlungs(ulong userId)
        {
            return UeberstundenService.LoggedUserMayEditUserZahlungs(userId);
        }

        public bool LoggedUserMayViewUserZahlungs(ulong userId)
        {
            return UeberstundenService.LoggedUserMayViewUserZahlungs(userId);
        }
        #endregion

        #region Einstellungen
        /// <summary>
        /// Ermittelt die Standardeinstellungen für den angegebenen Kontexttyp.
        /// </summary>
        /// <param name="kontextTyp">der Kontexttyp.</param>
        /// <returns></returns>
        public GemeinsamenEinstellungen ErmittleStandardEinstellungen(KontextTyp kontextTyp)
        {
            return EinstellungenService.ErmittleStandardEinstellungenDesKontexttyps(kontextTyp);
        }
        /// <summary>
        /// Ermittelt die Globalen Einstellungen.
        /// </summary>
        /// <returns>Die Einstellungen.</returns>
        public GlobaleEinstellungen ErmittleGlobaleEinstellungen()
        {
            return EinstellungenService.ErmittleGlobaleEinstellungen();
        }
        /// <summary>
        /// Ermittelt die globale Konfiguration des Auto-Pausenabzugs.
        /// </summary>
        /// <param name="kontextId">Die ID der Einstellung.</param>
        /// <param name="kontextTyp">der Typ der Einstellung.</param>
        /// <returns>Liste der Konfigurationsdefinitionen</returns>
        public List<PausenabzugDefinition> ErmittleEinstellungAutoPausenabzuege(ulong kontextId = 0, KontextTyp kontextTyp = null)
        {
            // KontextTyp is a reference type, so it cannot have Global as a compile-time default.
            // Null is used in the signature and replaced here.
            if (kontextTyp == null)
            {
                kontextTyp = KontextTyp.Global;
            }
            // With the defaults this reads the global standard configuration for kontextId 0.
            return EinstellungenService.ErmittleEinstellungAutoPausenabzuegeStandard(kontextId, kontextTyp);
        }
        /// <summary>
        /// Ermittelt die globale Konfiguration des Auto-Pausenabzugs für Jugendliche.
        /// </summary>
        /// <param name="kontextId">Die ID der Einstellung.</param>
        /// <param name="kontextTyp">der Typ der Einstellung.</param>
        /// <returns>Liste der Konfigurationsdefinitionen für Jugendliche</returns>
        public List<PausenabzugDefinition> ErmittleEinstellungAutoPausenabzuegeJugendlichen(ulong kontextId = 0, KontextTyp kontextTyp = null)
        {
            // Same null-to-Global defaulting as the standard variant, for the rules for young
            // employees.
            if (kontextTyp == null)
            {
                kontextTyp = KontextTyp.Global;
            }
            return EinstellungenService.ErmittleEinstellungAutoPausenabzuegeJugendlichen(kontextId, kontextTyp);
        }
        /// <summary>
        /// Ermittelt die globale Konfiguration des KurzpausenAblaufs.
        /// </summary>       
        /// <returns>Liste der Konfigurationsdefinitionen der Kurzpasuen Ablaufs</returns>
        public List<PausenabzugDefinition> ErmittleEinstellungKurzPausen()
        {
            return EinstellungenService.ErmittleEinstellungKurzPausen();
        }

        /// <summary>
        /// Speichert die globalen Einstellungen.
        /// </summary>
        /// <param name="einstellungen">die globale Einstellung.</param>
        /// <returns></returns>
        public bool GlobaleEinstellungenSpeichern(GlobaleEinstellungen einstellungen)
        {
            return EinstellungenService.GlobaleEinstellungenSpeichern(einstellungen);
        }


        /// <summary>
        /// Ermittelt die Abteilungseinstellungen.
        /// </summary>
        /// <param name="kontextid">Die ID der Einstellungen.</param>
        /// <returns></returns>
        public AbteilungEinstellungen ErmittleAbteilungsEinstellungen(ulong kontextid)
        {
            // The two flags, true and false, select the unit's own values. The hierarchical
            // variant below passes false, false to get inherited values. The cast throws an
            // InvalidCastException if the service returns a different subtype.
            return (AbteilungEinstellungen)EinstellungenService.ErmittleEinstellungen(kontextid, KontextTyp.Abteilung, true, false);
        }



        public AbteilungEinstellungen GetAbteilungEinstellungenForTemp(ulong abteilungId, bool? SwitchAlgemeinEinstellungen, bool? SwitchUberstundenEinstellungen)
        {
            // The temp variant passes false, true plus the two optional switches, unlike the other
            // two Abteilung lookups.
            return (AbteilungEinstellungen)EinstellungenService.ErmittleEinstellungen(abteilungId, KontextTyp.Abteilung, false, true, SwitchAlgemeinEinstellungen, SwitchUberstundenEinstellungen);
        }

        /// <summary>
        /// Ermittelt geerbte Werte der Abteilungseinstellungen.
        /// </summary>
        /// <param name="kontextid">Die ID der Einstellungen.</param>
        /// <returns></returns>
        public AbteilungEinstellungen ErmittleAbteilungsEinstellungenHierarchisch(ulong kontextid)
        {
            // Differs from ErmittleAbteilungsEinstellungen only in the first flag, false instead
            // of true, which selects inherited values.
            return (AbteilungEinstellungen)EinstellungenService.ErmittleEinstellungen(kontextid, KontextTyp.Abteilung, false, false);
        }
        /// <summary>
        /// Speichert Einstellungen für die Abteilung ab.
        /// </summary>
        /// <param name="einstellungen">die Einstellungen.</param>
        /// <param name="abteilung">die Abteilung.</param>
        /// <returns></returns>
        public bool AbteilungEinstellungenSpeichern(AbteilungEinstellungen einstellungen, Abteilung abteilung)
        {
            return EinstellungenService.AbteilungEinstellungenSpeichern(einstellungen, abteilung);
        }

        public void MitarbeiterEinstellungenSpeichernGrundeinstellungen(MitarbeiterEinstellungen einstellungen, List<Mitarbeiter> mitarbeiter)
        {
            EinstellungenService.MitarbeiterEinstellungenSpeichernGrundeinstellungen(einstellungen, mitarbeiter);
        }

        /// <summary>
        /// Speichert Einstellungen des Benutzers.
        /// </summary>
        /// <param name="einstellungen">die Einstellungen.</param>
        /// <param name="mitarbeiter">der Benutzer.</param>
        /// <returns></returns>
        public bool MitarbeiterEinstellungenSpeichern(MitarbeiterEinstellungen einstellungen, Mitarbeiter mitarbeiter)
        {
            return EinstellungenService.MitarbeiterEinstellungenSpeichern(einstellungen, mitarbeiter);
        }

        /// <summary>
        /// Ermittelt alle Benutzer die der angegebenen Abteilung zugewisen sind.
        /// </summary>
        /// <param name="abteilung">die Abteilung.</param>
        /// <param name="allChild">Nachladen der höheren Organisationseinheiten.</param>
        public void MitarbeiterNachladen(ref Abteilung abteilung, bool allChild = false)
        {
            MitarbeiterService.MitarbeiterNachladen(ref abteilung, allChild);
        }
        /// <summary>
        /// Ermittelt die Mitarbeitereinstellungen.
        /// </summary>
        /// <param name="kontextid">Die ID des Mitarbeiters.</param>
        /// <returns></returns>
        public MitarbeiterEinstellungen ErmittleMitarbeiterEinstellungen(ulong kontextid)
        {
            return EinstellungenService.ErmittleMitarbeiterEinstellungen(kontextid);
        }

        public MitarbeiterEinstellungen ErmittleMitarbeiterEinstellungenForTemp(ulong kontextid, bool? SwitchAlgemeinEinstellungen, bool? SwitchUberstundenEinstellungen)
        {
            return EinstellungenService.ErmittleMitarbeiterEinstellungenForTemp(kontextid, SwitchAlgemeinEinstellungen, SwitchUberstundenEinstellungen);
        }
        /// <summary>
        /// Ermittelt geerbten Werte der Mitarbeitereinstellungen.
        /// </summary>
        /// <param name="kontextid">Die ID des Mitarbeiters.</param>
        /// <returns></returns>
        public MitarbeiterEinstellungen ErmittleMitarbeiterEinstellungenHierarchisch(ulong kontextid)
        {
            // Bypasses EinstellungenService and reads through MitarbeiterService with false, the
            // same call IsUMUebertragSpeicherbar uses.
            return QuavaTor.Businnes.Service.MitarbeiterService.GetMitarbeiterEinstellungen(kontextid, false);
        }

        /// <summary>
        /// Ermittelt die Konfiguration des Auto-Arbeitszeits.
        /// </summary>
        /// <param name="kontextId">Die ID der Einstellung.</param>
        /// <param name="kontextTyp">der Typ der Einstellung.</param>
        /// <returns>Liste der Konfigurationsdefinitionen</returns>
        public ObservableCollection<AutoWorktimeDefinition> ErmittleEinstellungAutoArbeitszeiten(ulong kontextId, KontextTyp kontextTyp)
        {
            return EinstellungenService.ErmittleEinstellungAutoArbeitszeiten(kontextId, kontextTyp);
        }

        public bool EinstellungAutoArbeitszeitenSpeichern(List<AutoWorktimeDefinition> awDefinitionen, ulong kontextId, KontextTyp kontextTyp)
        {
            return EinstellungenService.EinstellungAutoArbeitszeitenSpeichern(awDefinitionen, kontextId, kontextTyp);
        }

        /// <summary>
        /// Speichert die Konfiguration des Auto-Pausenabzugs.
        /// </summary>
        /// <param name="paDefinitionen"></param>
        /// <param name="kontextId">Die ID der Einstellung.</param>
        /// <param name="kontextTyp">der Typ der Einstellung.</param>
        /// <returns></returns>
        public bool EinstellungAutoPausenabzuegeStandardSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong kontextId = 0, KontextTyp kontextTyp = null)
        {
            // Same null-to-Global defaulting as the read methods, so a save without a context
            // writes the global configuration.
            if (kontextTyp == null)
            {
                kontextTyp = KontextTyp.Global;
            }
            return EinstellungenService.EinstellungAutoPausenabzuegeStandardSpeichern(paDefinitionen, kontextId, kontextTyp);
        }

        /// <summary>
        /// Speichert die Konfiguration des Auto-Pausenabzugs für Jugendliche.
        /// </summary>
        /// <param name="paDefinitionen"></param>
        /// <param name="kontextId">Die ID der Einstellung.</param>
        /// <param name="kontextTyp">der Typ der Einstellung.</param>
        /// <returns></returns>
        public bool EinstellungAutoPausenabzuegeJugendlicheSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen, ulong kontextId = 0, KontextTyp kontextTyp = null)
        {
            // Same defaulting as above, for the rules for young employees.
            if (kontextTyp == null)
            {
                kontextTyp = KontextTyp.Global;
            }
            return EinstellungenService.EinstellungAutoPausenabzuegeJugendlicheSpeichern(paDefinitionen, kontextId, kontextTyp);
        }
        /// <summary>
        /// Speichert die globale Konfiguration des KurzpausenAblaufs.
        /// </summary>       
        /// <param name="paDefinitionen"></param>
        /// <returns></returns>
        public bool EinstellungKurzPausenSpeichern(ObservableCollection<PausenabzugDefinition> paDefinitionen)
        {
            return EinstellungenService.EinstellungKurzPausenSpeichern(paDefinitionen);
        }
        /// <summary>
        /// Ermittelt den Wert eines globalen Parameters.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="withCache"></param>
        /// <returns></returns>
        public string GetGlobalParameter(string key, bool withCache = true)
        {
            // withCache defaults to true, so a value written by another process may not be visible
            // until withCache is set to false.
            return EinstellungenService.GetGlobalParameter(key, withCache);
        }

        public bool SetGlobalParameter(string key, string value)
        {
            return EinstellungenService.SetGlobalParameter(key, value);
        }


        #region Ers Tagesdefiniton Neutralsetting On/Off
        public StandardErwTagesdefinitionen GetStandardErwTagesdefinitionen()
        {
            return EinstellungenService.GetStandardErwTagesdefinitionen();
        }


        #endregion
        #endregion

        #region UeberstundenService
        /// <summary>
        /// Ermittelt alle Überstunden zur eingehender Filtermöglichkeit des Benutzers.
        /// </summary>
        /// <param name="usr">der Benutzer zu dessem Ausgabe der Methode gefiltert wird.</param>
        /// <param name="startDate">das Startdatum des Intervalts.</param>
        /// <param name="endDate">das Endatum des Intervalts.</param>
        /// <returns>Liste der Benutzer dessen sichtbar für den Benutzer sind.
        /// Andernfalls eine leere Eintragslist.</returns>
        public CalendarEntryList GetOvertimeEntriesOfUser(AbsenceUser usr, DateTime startDate, DateTime endDate)
        {
            return UMUeberstundenService.GetOvertimeEntriesOfUser(usr, startDate, endDate);
        }

        #endregion


        #region UrlaubsberechnungService

        /// <summary>
        /// Ermittelt den Urlaubsanspruch eines Jahres nach einer Änderung des Ein- oder Austrittsdatums.
        /// </summary>
        /// <param name="jahr">Das Jahr, für das der Urlaubsanspruch errechnet werden soll</param>
        /// <param name="workdays">Der Arbeitstag-Konfiguration, der für die Berechnung gilt</param>
        /// <param name="jahresurlaub">Der Jahresurlaub</param>
        /// <param name="altEintritt">das bisherige Eintrittsdatum</param>
        /// <param name="altAustritt">das bisherige Austrittsdatum</param>
        /// <param name="neuEintritt">das neue Eintrittsdatum</param>
        /// <param name="neuAustritt">das neue Austrittsdatum</param>
        /// <param name="ProRataTemporis"></param>
        /// <returns></returns>
        public decimal? ErmittleUrlaubsanspruchNachAenderung(int jahr, WorkDayList workdays, decimal jahresurlaub, DateTime altEintritt, DateTime altAustritt, DateTime neuEintritt, DateTime neuAustritt, bool ProRataTemporis = false)
        {
            return UrlaubsberechnungService.ErmittleUrlaubsanspruchNachAenderung(jahr, workdays, jahresurlaub, altEintritt, altAustritt, neuEintritt, neuAustritt, ProRataTemporis);
        }
        #endregion


        #region WorkDaysService
        public List<KeyValuePair<WorkWeekDay, double>> GetMaxArbeitsZeit(ulong userId)
        {
            return WorkDaysService.GetMaxArbeitsZeit(userId);
        }

        public bool SaveMaxArbeitsZeit(ulong userId, WorkWeekDay weekDay, double? maxArbeitsZeit)
        {
            return WorkDaysService.SaveMaxArbeitsZeit(userId, weekDay, maxArbeitsZeit);
        }

        /// <summary>
        /// Erstellt einen UrlaubsTeilabzug
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="teilList"></param>
        /// <returns></returns>
        public bool UrlaubsTeilabzugErstellen(ulong userId, UrlaubsTeilAbzugList teilList)
        {
            return WorkDaysService.UrlaubsTeilabzugErstellen(userId, teilList);
        }

        /// <summary>
        /// Werte für Arbeitszeit aus Arbeitszeitvorlage eines User speichern
        /// </summary>
        public bool SetUserWorkDays(AbsenceUser user)
        {
            return WorkDaysService.SetUserWorkDays(user);
        }




        /// <summary>
        /// Ermittelt die Arbeitszeit
        /// </summary>
        public WorkDayList GetOrgUnitWorkDays()
        {
            return WorkDaysService.GetOrgUnitWorkDays();
        }

        /// <summary>
        /// Speichert die Arbeitstage der Abteilungswerte
        /// </summary>
        /// <param name="orgUnit"></param>
        public void SetOrgUnitWorkDays(AbsenceOrganisationalUnit orgUnit)
        {
            WorkDaysService.SetOrgUnitWorkDays(orgUnit);
        }


        /// <summary>
        /// In einer Arbeitszeitdefinition-Kollektion werden die Arbeitszeitdefinitionen entfernt, welche außerhalb des selektierten Filterbereichs liegen.
        /// </summary>
        /// <param name="listPartTime"></param>
        /// <param name="ErwDefFilterVon"></param>
        /// <param name="ErwDefFilterBis"></param>
        public void FilteredArbeitszeitDefinitionen(ref ObservableCollection<ArbeitszeitDefinition> listPartTime, ErwTagesdefinitionFilterElement ErwDefFilterVon, ErwTagesdefinitionFilterElement ErwDefFilterBis)
        {
            WorkDaysService.FilteredArbeitszeitDefinitionen(ref listPartTime, ErwDefFilterVon, ErwDefFilterBis);
        }

        /// <summary>
        /// Teilt einzelne Arbeitszeitdefinitionen in gefiltert(true)/ ungefiltert(false)
        /// </summary>
        /// <param name="part"></param>
        /// <param name="filter"></param>
        public bool ErwTagesdefinitionFilterCheck(ArbeitszeitDefinition part, ErwTagesdefinitionFilterElement filter)
        {
            return WorkDaysService.ErwTagesdefinitionFilterCheck(part, filter);
        }



        /// <summary>
        /// Arbeitszeitdefinitionen eines gewissen  Wochentages von einem Mitarbeiter laden.
        /// </summary>

        public ObservableCollection<ArbeitszeitDefinition> GetPartTimesForOneDay(ulong userId, WorkWeekDay DayInWeek, bool geloescht = false)
        {
            return WorkDaysService.GetArbeitszeitDefinitionenFuerEinenTag(userId, DayInWeek, geloescht);
        }

        public void RemoveAZDefinitionenForOneUserFromCache(ulong userId)
        {
            WorkDaysService.RemoveAZDefinitionenForOneUserFromCache(userId);
        }

        public void SaveUserPartWorkDays(ObservableCollection<ArbeitszeitDefinition> listPartWorkDays, ulong userId, WorkWeekDay weekDay)
        {
            WorkDaysService.SaveUserPartWorkDays(listPartWorkDays, userId, weekDay);
        }


        public void DeletePartWorkDays(List<ulong> partForDeleteList, ulong userId, WorkWeekDay weekDay)
        {
            WorkDaysService.DeletePartWorkDays(partForDeleteList, userId, weekDay);
        }

        public ArbeitszeitDefinition GetArbeitszeitDefinition(ulong userId, DateTime datum)
        {
            return WorkDaysService.ErmittleArbeitszeitdefinitionFuerTagUndMitarbeiter(userId, datum);
        }

        /// <summary>
        /// zurückgerechnet auf erste Tagesdefinition nach Priorität
        /// </summary>
        /// <returns></returns>
        public List<ArbeitszeitDefinition> GetArbeitszeitDefinitions(ulong userId)
        {
            return WorkDaysService.GetArbeitszeitDefinitions(userId);
        }
        public int? ErmittleArbeitszeitFuerTagUndMitarbeiter(ulong userId, DateTime date)
        {
            return WorkDaysService.ErmittleArbeitszeitFuerTagUndMitarbeiter(userId, date);
        }

        /// <summary>
        /// Ermittelt für einen Tag ob dies ein Arbeitstag für den Benuzer ist
        /// </summary>
        /// <param name="absenceUserId"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool? GetIsUserWorkDay(ulong absenceUserId, DateTime tag)
        {
            return WorkDaysService.GetIsUserWorkDay(absenceUserId, tag);
        }

        public bool? GetIsUserWorkDayNewMetod(ulong absenceUserId, DateTime tag)
        {
            // Same question as GetIsUserWorkDay, but answered by WorkDaysShadowService instead of
            // WorkDaysService.
            return WorkDaysShadowService.GetIsUserWorkDay(absenceUserId, tag);
        }
        /// <summary>
        /// Prüft, ob erweiterte Tagesdefinitionen der Arbeitszeit benutzt werden.
        /// </summary>
        /// <param name="geloescht"></param>
        /// <param name="aktiv"></param>
        public bool WerdenErweiterteTagesdefinitionenDerArbeitszeitBenutzt(bool geloescht = false, bool aktiv = true)
        {
            return WorkDaysService.GebrauchtErweiterteTagesDefinitionenDerArbeitszeit(geloescht, aktiv);
        }

        public bool DeaktivierungVoraussetzungenErfuellt(bool geloescht = false, bool aktiv = true)
        {
            return WorkDaysService.DeaktivierungVoraussetzungenErfuellt(geloescht, aktiv);
        }

        public bool SetzenFilterAnfangswerteZurueck()
        {
            return WorkDaysService.SetzenFilterAnfangswerteZurueck();
        }

        #region WorkDaysCache
        /// <summary>
        /// BL Hook für das Füllen den Arbeitszeitcache
        /// </summary>
        /// <param name="leftHeader_ALL"></param>
        /// <param name="startCacheDate"></param>
        /// <param name="endCacheDate"></param>
        public void FillWorkdaysCache(List<FlexGrid_LeftHeader> leftHeader_ALL, DateTime startCacheDate, DateTime endCacheDate)
        {
            WorkDaysService.FillWorkdaysCache(leftHeader_ALL, startCacheDate, endCacheDate);
        }
        #endregion


        #region Historische Arbeitszeit


        /// <summary>
        /// Clonen die PartTimeWorkdays zu historischen Arbeitszeitdefinitionen.
        /// </summary>
        /// <param name="userId"></param>
        public void CloneWorkDaysToHistArbeitszeitDef(ulong userId)
        {
            WorkDaysService.CloneWorkDaysToHistArbeitszeitDef(userId);
        }

        /// <summary>
        /// Prüft, ob überhaupt mindestens ein logischer AZdef-Eintrag gültig ist
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool IstHistorischeArbeitszeitAktiv(ulong userId)
        {
            return WorkDaysService.IstHistorischeArbeitszeitAktiv(userId);
        }

        /// <summary>
        /// Prüft, ob die maximale Arbeitszeit aktiv ist
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool IstMaxArbeitsZeitAktiv(ulong userId)
        {
            return WorkDaysService.IstMaxArbeitsZeitAktiv(userId);
        }
        #endregion
        #endregion

        #region WorkDaysShadowService

        public decimal GetWeekWorkTime(ulong userId, DateTime tag)
        {
            // The region says WorkDaysShadowService, but this call goes to WorkDaysService.
            return WorkDaysService.GetWeekWorkTime(userId, tag);
        }






        /// <summary>
        /// Schattentabellenbefüllungslogik
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<WorkDayShadow> ErmittleIsWorkDayData(ulong userId, DateTime startDate, DateTime endDate)
        {
            return WorkDaysShadowService.ErmittleIsWorkDayData(userId, startDate, endDate);
        }

        /// <summary>
        /// Schattentabellenbefüllungslogik
        /// </summary>
        /// <param name="IsProgressCancel"></param>
        /// <param name="sender"></param>
        /// <param name="parameter"></param>
        public void FillWorkDaysShadowTable(ref bool IsProgressCancel, object sender = null, StringHashMap parameter = null)
        {
            // IsProgressCancel is passed by ref so the service can see a cancel that the caller
            // sets while the fill is running.
            WorkDaysShadowService.FillWorkDaysShadowTable(ref IsProgressCancel, sender, parameter);
        }

        /// <summary>
        /// alle Einträge löschen
        /// </summary>
        public void DeleteAllRecord()
        {
            WorkDaysShadowService.DeleteAllRecord();
        }

        /// <summary>
        /// Einträge eines Users löschen aus der Tabelle für einer Zeitintervall
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="startDatum"></param>
        /// <param name="endDatum"></param>
        public void RemoveFromWorkDaysShadowTable(ulong userId, DateTime startDatum, DateTime endDatum)
        {
            WorkDaysShadowService.RemoveFromWorkDaysShadowTable(userId, startDatum, endDatum);
        }


        /// <summary>
        /// Einträge eines User löschen und neu berechnen
        /// </summary>
        /// <param name="userId"></param>
        public void UpdateWorkDaysShadowTable(ulong userId)
        {
            WorkDaysShadowService.UpdateWorkDaysShadowTable(userId);
        }

        /// <summary>
        /// für einen User für alle Monaten berechnen
        /// </summary>
        /// <param name="userId"></param>
        public void AddToWorkDaysShadowTableFull(ulong userId)
        {
            WorkDaysShadowService.AddToWorkDaysShadowTableFull(userId);
        }

        /// <summary>
        /// update die komplete Tabelle wenn Globale Einstelungen betrofen sind
        /// </summary>
        public void UMGlobalEinstelungenUpdateWorkDaysShadowTable()
        {
            WorkDaysShadowService.UMGlobalEinstelungenUpdateWorkDaysShadowTable();
        }

        /// <summary>
        /// znach Globale Einstelungen in der Zeiterfassung update die komplete Tabelle
        /// </summary>
        public void ZEGlobalEinstelungenUpdateWorkDaysShadowTable()
        {
            // Global time-recording settings are handled as the unit update with unitId 0.
            WorkDaysShadowService.ZEAbteilungUpdateWorkDaysShadowTable(0);
        }

        /// <summary>
        /// znach Abteilungseinstelungen in der Zeiterfassung update die komplete Tabelle
        /// </summary>
        public void ZEAbteilungUpdateWorkDaysShadowTable(int unitId)
        {
            WorkDaysShadowService.ZEAbteilungUpdateWorkDaysShadowTable(unitId);
        }

        /// <summary>
        /// gibt true wenn die Schattentabelle nicht voll ist
        /// </summary>
        /// <returns></returns>
        public bool IsShadowTabelleNichtVoll()
        {
            return WorkDaysShadowService.IsShadowTabelleNichtVoll();
        }
        /// <summary>
        /// Anzahl Monate, die bei der Kontostand berechung verwendet werden
        /// </summary>
        /// <returns></returns>
        public int? ShadowTabelleAnzahlMonateIstLeer()
        {
            return WorkDaysShadowService.ShadowTabelleAnzahlMonateIstLeer();
        }

        /// <summary>
        /// Prüft ist Tabelle leer, true wenn leer ist
        /// </summary>
        /// <returns></returns>
        public bool IsShadowTabelleLeer()
        {
            return WorkDaysShadowService.IsShadowTabelleLeer();
        }

        /// <summary>
        /// Lade die Parameter von dem global Einstellen
        /// </summary>
        public void LoadShadovTableParameters()
        {
            WorkDaysShadowService.LoadShadovTableParameters();
        }
        #endregion



        #region Zeitprofil 
        /// <summary>
        /// Legt ein neues Zeitprofil an oder ändert es.
        /// </summary>
        /// <param name="zeitprofil"></param>
        /// <returns></returns>
        public ulong ZeitprofilErstellenAendern(Zeitprofil zeitprofil)
        {

            // Creates or changes a time profile, depending on the passed object.
            return ZeitprofilService.ZeitprofilErstellenAendern(zeitprofil);
        }


        /// <summary>
        /// Löscht das zeitprofil.
        /// </summary>
        /// <param name="zeitprofilId"></param>
        /// <returns></returns>
        public ulong ZeitprofilLoeschen(ulong zeitprofilId)
        {
            return ZeitprofilService.ZeitprofilLoeschen(zeitprofilId);
        }

        /// <summary>
        /// Ermittelt alle Zeitprofile
        /// </summary>
        /// <returns>Liste mit allen Zeitprofilen</returns>
        public ObservableCollection<Zeitprofil> ErmittleAlleZeitprofile(bool AuchGeloeschte = false)
        {
            return ZeitprofilService.ErmittleAlleZeitprofile(AuchGeloeschte);
        }

        /// <summary>
        /// Ermittelt Zeitprofile anhand der Suchkriterien
        /// </summary>
        /// <param name="sk"></param>
        /// <returns>Liste mit den gefundenen Zeitprofilen</returns>
        public ObservableCollection<Zeitprofil> ErmittleZeitprofile(ZeitprofilSuchkriterien sk, bool AuchGeloeschte = false)
        {
            return ZeitprofilService.ErmittleZeitprofile(sk, AuchGeloeschte);
        }

        /// <summary>
        /// Ermittelt ein Zeitprofil
        /// </summary>
        /// <param name="zpId"></param>
        /// <returns></returns>
        public Zeitprofil ErmittleZeitprofil(ulong zpId)
        {
            return ZeitprofilService.ErmittleZeitprofil(zpId);
        }

        /// <summary>
        /// Ermittelt eine Schicht
        /// </summary>
        /// <param name="schichtId"></param>
        /// <returns></returns>
        public Schicht ErmittleSchicht(ulong schichtId)
        {
            // Placed in the time-profile region but forwards to SchichtService.
            return SchichtService.ErmittleSchicht(schichtId);
        }


        public DateTime GetStandardDatumTeilDesZeitprofils()
        {
            return ZeitprofilService.GetStandardDatumTeilDesZeitprofils();
        }

        /// <summary>
        /// Ermittelt alle Mitarbeiter des Zeitprofils.
        /// </summary>
        /// <param name="zp">Das Zeitprofil für welches die Mitarbeiter ermittelt werden sollen</param>
        /// <returns></returns>
        public List<Mitarbeiter> MitarbeiterDesZeitprofilsErmitteln(Zeitprofil zp)
        {
            return ZeitprofilService.MitarbeiterDesZeitprofilsErmitteln(zp);
        }
        #endregion

        #region Zuschlag

        public void SaveZuschlagEinstellungen(Zuschlag zuschlag)
        {
            ZuschlagService.SaveZuschlagEinstellungen(zuschlag);
        }

        public ZuschlagEinstellungen GetZuschlagEinstellungen()
        {
            return ZuschlagService.GetZuschlagEinstellungen();
        }

        public void DeleteZuschlagEinstellungen(Zuschlag zuschlag)
        {
            ZuschlagService.DeleteZuschlagEinstellungen(zuschlag);
        }
        #endregion
    }

}
