/*
 * Provides static calendar-entry operations for the business layer. Many methods pass their
 * arguments straight to CalendarEntryDB, while others add caching, rights checks, limit checks,
 * series dates, entry splitting and a sickness import from a semicolon-separated file. Shared
 * state lives in GlobalCache.Instance: globalCalendarEntryLightCache holds CalendarEntryLight
 * objects, and EntryCacheInfo holds year_month keys marking months as loaded.
 * FillLightCalendarEntriesCache loads whole months, SetCalendarEntry and
 * UpdateLightCalendarEntriesCache refresh single entries after a save, and
 * RemoveFromgGlobalCalendarEntryLightCache clears a month key so the next read reloads it.
 * ImporteAU classifies each row with CheckCalenderEntryPrio and then creates, leaves or rearranges
 * entries.
 */
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Serie;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.UserManagement;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Has no fields and every member is static, so it is called without an instance and any state
    /// it keeps sits in GlobalCache.Instance, shared by all callers.
    /// </summary>
    public class CalendarEntryService
    {
        /// <summary>
        /// Passes every argument through unchanged; CalendarEntryDB interprets cutEntries,
        /// overrideAuthenticated and loadInvisibles.
        /// </summary>
        public static List<CalendarEntry> GetCalculationEntriesOfUser(AbsenceUser absUser, DateTime startDate, DateTime endDate, bool cutEntries, bool overrideAuthenticated = false, bool loadInvisibles = true)
        {
            return CalendarEntryDB.GetCalculationEntriesOfUser(absUser, startDate, endDate, cutEntries, overrideAuthenticated, loadInvisibles);
        }

        public static CalendarEntry CutEntryForCalculation(CalendarEntry calEntry)
        {
            return CalendarEntryDB.CutEntryForCalculation(calEntry);
        }
        public static void MailNochmalSenden(ulong entryId)
        {
            CalendarEntryDB.MailNochmalSenden(entryId);
        }
        
        public static CalendarEntryList GetCalendarEntriesOfUsers(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate, bool overrideAuthenticated = false, bool adjustDates = true, bool loadInvisibles = true, bool preFillCache = false)
        {
            return CalendarEntryDB.GetCalendarEntriesOfUsers(users, startDate, endDate, overrideAuthenticated, adjustDates, loadInvisibles, preFillCache);
        }

        public static CalendarEntryList GetCalendarEntriesOfUser(UInt64 userID, DateTime startDate, DateTime endDate, bool adjustDates = true, bool loadInvisibles = true, bool preFillCache = false)
        {
            return CalendarEntryDB.GetCalendarEntriesOfUser(userID, startDate, endDate, adjustDates, loadInvisibles, preFillCache);
        }

        /// <summary>
        /// Resolves the numeric ID to a Mitarbeiter through MitarbeiterService, with all three
        /// loading flags false, because the database query takes the AbsUser rather than the ID;
        /// getdep, getchanger and adjustDates pass through unchanged.
        /// </summary>
        public static CalendarEntryList GetOvertimeEntriesOfUser(UInt64 userID, DateTime startDate, DateTime endDate, bool getdep = true, bool getchanger = true, bool adjustDates = true)
        {
            AbsenceUser absUser = MitarbeiterService.GetMitarbeiter(userID, false, false, false).AbsUser;
            return CalendarEntryDB.GetOvertimeEntriesOfUser(absUser, startDate, endDate, getdep, getchanger, adjustDates);
        }

        public static CalendarEntryTypeList GetCalendarEntryTypes()
        {
            return CalendarEntryDB.GetCalendarEntryTypes();
        }

        public static CalendarEntryTypeApprovalSettingList GetCalendarEntryApprovalSettingsOfUser(UInt64 userID)
        {
            // An ID of 0 returns an empty list without any lookup, so callers get a list they can
            // iterate even then.
            if (userID == 0)
                return new CalendarEntryTypeApprovalSettingList();

            Evrolor.Zeiterfassung.Data.Mitarbeiter usr = MitarbeiterService.GetMitarbeiter(userID, false, false, false);
            return CalendarEntryDB.GetCalendarEntryApprovalSettingsOfUser(usr.AbsUser);
        }

        /// <summary>
        /// Builds view models only for types whose VisibleInApp flag is set, in the order
        /// GetCalendarEntryTypes returns them; each call creates a new collection, so changing one
        /// does not affect another caller's.
        /// </summary>
        public static ObservableCollection<CalendarEntryTypeVM> GetCalendarEntryTypesVM()
        {
            ObservableCollection<CalendarEntryTypeVM> returnCollection = new ObservableCollection<CalendarEntryTypeVM>();
            foreach (CalendarEntryType type in CalendarEntryDB.GetCalendarEntryTypes())
                if (type.VisibleInApp)
                {
                    CalendarEntryTypeVM vm = new CalendarEntryTypeVM(type);
                    returnCollection.Add(vm);
                }
            return returnCollection;
        }

        public static CalendarEntryType GetCalendarEntryTypeByID(int typeID)
        {
            return CalendarEntryDB.GetCalendarEntryTypeByID(typeID);
        }

        public static List<CalendarEntry> GetCalendarEntrysOfTyp(int typeID)
        {
            return CalendarEntryDB.GetCalendarEntrysOfTyp(typeID);
        }

        public static CalendarEntryType GetCalendarEntrysOfClass(string entryClassId)
        {
            return CalendarEntryDB.GetCalendarEntrysOfClass(entryClassId);
        }

        public static int SetCalendarEntryType(CalendarEntryType caltype)
        {
            return CalendarEntryDB.SetCalendarEntryType(caltype);
        }

        public static bool DeleteCalendarEntryType(int typeID)
        {
            // The type is looked up by ID first because DeleteCalendarEntryType takes the type
            // object; whatever the lookup returns is passed on unchecked.
            CalendarEntryType type = GetCalendarEntryTypeByID(typeID);
            return CalendarEntryDB.DeleteCalendarEntryType(type);
        }

        public static bool DeleteCalendarEntryApprovalSettingOfUser(UInt64 userID, CalendarEntryType calType)
        {
            return CalendarEntryDB.DeleteCalendarEntryApprovalSettingOfUser(userID, calType);
        }

        public static bool SetCalendarEntryApprovalSettingOfUser(UInt64 userID, CalendarEntryType calType, bool multipleApproval, bool deputyNeeded, bool approvalNeeded)
        {
            return CalendarEntryDB.SetCalendarEntryApprovalSettingOfUser(userID, calType, multipleApproval, deputyNeeded, approvalNeeded);
        }

        public static Int32 CountCalendarEntriesOfUser(UInt64 userId, DateTime startDate, DateTime endDate)
        {
            // The fourth argument is fixed to true here, so callers of this wrapper cannot change
            // it.
            return CalendarEntryDB.CountCalendarEntriesOfUser(userId, startDate, endDate, true);
        }

        /// <summary>
        /// Drops one user's cached data for a month so the next read rebuilds it: the user's
        /// work-day definitions are evicted first, then the month key leaves EntryCacheInfo, which
        /// makes the next FillLightCalendarEntriesCache call reload that month for every user, and
        /// finally the user's light entries lying wholly inside the month are removed.
        /// </summary>
        public static void RemoveFromgGlobalCalendarEntryLightCache(ulong userId, DateTime month)
        {
            WorkDaysService.RemoveAZDefinitionenForOneUserFromCache(userId);
            // month is used as given for the range, and only its year and month form the key. The
            // first of March gives a range up to the first of April and a key ending in _3 with no
            // leading zero; the 15th of March gives the same key but a range from the 15th of
            // March to the 15th of April.
            DateTime startDate = month;
            DateTime endDate = month.AddMonths(1);
            string target = month.Year.ToString() + "_" + month.Month.ToString();
            if (GlobalCache.Instance.EntryCacheInfo.Contains(target))
            {
                GlobalCache.Instance.EntryCacheInfo.Remove(target);
            }
            // Only entries whose start and end both fall in [startDate, endDate) are removed. An
            // entry running from the 28th of one month into the next stays cached, and
            // FillLightCalendarEntriesCache later skips its ID as already present, so it is not
            // replaced.
            GlobalCache.Instance.globalCalendarEntryLightCache.RemoveAll(c => c.UserId == userId && c.EntryStart >= startDate && c.EntryStart < endDate && c.EntryEnd < endDate && c.EntryEnd >= startDate);
        }
        
        /// <summary>
        /// Fetches a light type on first request and keeps it in the shared type cache. A null
        /// result is not stored, so an unknown ID is queried again on every call and Find then
        /// returns null.
        /// </summary>
        public static Evrolor.Common.CalendarEntryTypeLight GetCalendarEntrieLightType(int typeId)
        {
            if(!GlobalCache.Instance.globalCalendarEntryTypeLightCache.Exists(t => t.Id == typeId))
            {
                CalendarEntryTypeLight tl = CalendarEntryDB.GetCalendarEntrieLightType(typeId);
                if(tl != null)
                {
                    GlobalCache.Instance.globalCalendarEntryTypeLightCache.Add(tl);
                }
            }
            return GlobalCache.Instance.globalCalendarEntryTypeLightCache.Find(t => t.Id == typeId);
        }
        /// <summary>
        /// Goes straight to the database and neither reads nor fills the light-entry cache, so none
        /// of the filtering in FillLightCalendarEntriesCache applies to this result.
        /// </summary>
        public static List<CalendarEntryLight> GetCalendarEntrieLightAllUsers(DateTime startDate, DateTime endDate, bool visible = true, bool isNurHaupWert = false)
        {
            return CalendarEntryDB.GetCalendarEntrieLightAllUsers(startDate, endDate, visible, isNurHaupWert);
        }

        /// <summary>
        /// Marks each month from startDate up to endDate as loaded, then loads those whole months
        /// once if any month was new. A month is marked before its entries are filtered, so entries
        /// skipped here are not fetched again for that month until
        /// RemoveFromgGlobalCalendarEntryLightCache clears its key.
        /// </summary>
        private static void FillLightCalendarEntriesCache(DateTime startDate, DateTime endDate)
        {
            string target;
            bool neverLoaded = false;
            // Both bounds are widened to whole months: startDate becomes the first of its month
            // and endDate the first of the following month, which makes endDate exclusive. From
            // the 10th of January to the 5th of February this yields the 1st of January to the 1st
            // of March, and the loop checks the keys ending _1 and _2.
            startDate = new DateTime(startDate.Year, startDate.Month, 1);
            endDate = new DateTime(endDate.Year, endDate.Month, 1).AddMonths(1);
            for (DateTime x = startDate; x < endDate; x = x.AddMonths(1))
            {
                target = x.Year.ToString() + "_" + x.Month.ToString();
                if (!GlobalCache.Instance.EntryCacheInfo.Contains(target))
                {
                    GlobalCache.Instance.EntryCacheInfo.Add(target);
                    neverLoaded = true;
                }
            }
            // If even one month is new, the whole widened range is fetched again, including months
            // already loaded; entries already cached are then skipped by the ID comparison further
            // down.
            if (neverLoaded)
            {
                // The setting is parsed as a bool; a missing or unparsable value leaves it false,
                // which hides entries in DISAPPROVAL and DEPUTYDISAPPROVAL status.
                bool show_Error = false;
                if (!bool.TryParse(MitarbeiterService.GetUserSettings(UserSettingsEnum.KRANKHEITEN_ANZEIGEN_GESTUTZT), out show_Error))
                {
                    show_Error = false;
                }
                // Parsed the same way; false hides entries in CANCELATION and CANCELAPPROVAL
                // status.
                bool show_Storno = false;
                if (!bool.TryParse(MitarbeiterService.GetUserSettings(UserSettingsEnum.STORNOS_ANZEIGEN_GESTUTZT), out show_Storno))
                {
                    show_Storno = false;
                }
                List<CalendarEntryLight> ceList = CalendarEntryDB.GetCalendarEntrieLightAllUsers(startDate, endDate, true, false);
                // Overtime entries can only be kept when this global parameter reads exactly 1;
                // any other value drops them for every user.
                bool allowAllOvertime = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.AlleDarfenUeberstundenSeheninApp), true) == "1";
                foreach (CalendarEntryLight ce in ceList)
                {
                    if (!show_Error && (ce.ActualStatus.StringId == "DISAPPROVAL" || ce.ActualStatus.StringId == "DEPUTYDISAPPROVAL"))
                    {
                        continue;
                    }
                    if (!show_Storno && (ce.ActualStatus.StringId == "CANCELATION" || ce.ActualStatus.StringId == "CANCELAPPROVAL"))
                    {
                        continue;
                    }
                    // neverLoaded is reused here to mark an entry whose ID is already cached. The
                    // scan compares against every cached entry, so a fill costs the number of
                    // fetched entries times the cache size.
                    neverLoaded = false;
                    foreach (CalendarEntryLight compare in GlobalCache.Instance.globalCalendarEntryLightCache)
                    {
                        if (ce.Id == compare.Id)
                        {
                            neverLoaded = true;
                            break;
                        }
                    }
                    if (neverLoaded == true)
                    {
                        continue;
                    }
                    if (!MitarbeiterService.MitarbeiterIsInCacheORAlias(ce.UserId))
                    {
                        continue;
                    }
                    // Name and org unit are copied onto the light entry here because
                    // MayViewSicknessEntry compares UserOrgUnitId with the logged user's units,
                    // and readers of the cache use these fields without another lookup.
                    Mitarbeiter user = MitarbeiterService.GetMitarbeiter(ce.UserId, false, false, false);
                    ce.UserFullName = user.FullName;
                    ce.UserOrgUnitId = user.OrgUnit.ID;
                    // An entry whose light type cannot be resolved is dropped, so the LightType
                    // checks below and in ReplaceWithAbsencePresence never read a null type.
                    ce.LightType = CalendarEntryService.GetCalendarEntrieLightType(ce.TypId);
                    if (ce.LightType == null)
                    {
                        continue;
                    }
                    // An overtime entry survives only when the global parameter allows it and
                    // MitarbeiterService.IsOverTime returns true for the entry's user; either one
                    // being false drops it.
                    if (ce.LightType.IsOvertime)
                    {
                        if (!allowAllOvertime || !MitarbeiterService.IsOverTime(ce.UserId))
                        {
                            continue;
                        }
                    }
                    if (ce.LightType.IstAusZahlung)
                    {
                        // \\ allen AusZahlung ausnehmen
                        continue;
                    }
                    if (ce.LightType.IstGutSchrift)
                    {
                        // \\ allen GutSchrift ausnehmen
                        continue;
                    }
                    if (ce.LightType.IstZusglagsTyp)
                    {
                        // \\ allen AusgleichsTyp ausnehmen
                        continue;
                    }
                    // Like the three flags above, IstReduzierung removes the entry from the light
                    // cache whatever its status.
                    if (ce.LightType.IstReduzierung)
                    {
                        continue;
                    }
                    // A sickness entry the logged user may not view is left out of the cache
                    // altogether. After this check, an IsRestricted flag set by
                    // ReplaceWithAbsencePresence on an entry added here can only come from
                    // MayViewEntriesOfUser.
                    if (ce.LightType.IsSickness)
                    {
                        if (!MayViewSicknessEntry(ce))
                            continue;
                    }
                    // A one-day entry that starts in the afternoon and ends in the morning of the
                    // same date covers no half-day and is not cached.
                    if (ce.EntryStart.Date == ce.EntryEnd.Date && ce.StartNachmittag && ce.EndVormittag)
                    { continue; }
                    // ReplaceWithAbsencePresence changes the same object in place and returns it,
                    // so the cached entry may carry IsRestricted set to true.
                    GlobalCache.Instance.globalCalendarEntryLightCache.Add(ReplaceWithAbsencePresence(ce));
                }
            }
        }

        /// <summary>
        /// Fills the cache for the range's months first, then filters it. The overlap test is
        /// inclusive on both ends, so an entry ending exactly at startDate still matches. Deleted
        /// entries are excluded here, which GetCalendarEntrieLightFromUser does not do.
        /// </summary>
        public static List<Evrolor.Common.CalendarEntryLight> GetLightCalendarEntriesOfDeputies(ulong deputyId, DateTime startDate, DateTime endDate)
        {
            FillLightCalendarEntriesCache(startDate, endDate);
            return GlobalCache.Instance.globalCalendarEntryLightCache.FindAll(c => c.isDeputy(deputyId) && c.IsDeleted == false && c.EntryEnd >= startDate && c.EntryStart <= endDate);
        }

        /// <summary>
        /// Loads the months like the deputy variant, then returns the user's cached entries
        /// overlapping the range, deleted ones included. Entries filtered out by
        /// FillLightCalendarEntriesCache, such as payout or reduction types, never appear here.
        /// </summary>
        public static List<Evrolor.Common.CalendarEntryLight> GetCalendarEntrieLightFromUser(ulong userId, DateTime startDate, DateTime endDate)
        {
            FillLightCalendarEntriesCache(startDate, endDate);
            return GlobalCache.Instance.globalCalendarEntryLightCache.FindAll(c => c.UserId == userId && c.EntryEnd >= startDate && c.EntryStart <= endDate);
        }

        public static CalendarEntryList GetPendingEntriesCanView(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            return CalendarEntryDB.GetPendingEntriesCanView(users, startDate, endDate);
        }

        public static CalendarEntryList GetEntriesForCurrentView(IEnumerable<AbsenceUser> users, DateTime startDate, DateTime endDate)
        {
            return CalendarEntryDB.GetEntriesForCurrentView(users, startDate, endDate);
        }

        public static void ResetUMWebFromVisible()
        {
            CalendarEntryDB.ResetUMWebFromVisible();
        }

        /// <summary>
        /// The change returned by the database is used only for the ID of its ChangerUser; that
        /// user is replaced by the AbsenceUser loaded through MitarbeiterService before the change
        /// is handed back.
        /// </summary>
        public static CalendarEntryChange GetLastEntryChange(UInt64 calendarEntryID, bool withNullDisplayPriority = false)
        {
            CalendarEntryChange calEntryChange = CalendarEntryDB.GetLastEntryChange(calendarEntryID, withNullDisplayPriority);
            calEntryChange.ChangerUser = MitarbeiterService.GetAbsenceUser(calEntryChange.ChangerUser.ID, false);
            return calEntryChange;
        }

        public static CalendarEntry GetCalendarEntryByID(UInt64 calEntryID)
        {
            return CalendarEntryDB.GetCalendarEntryByID(calEntryID);
        }

        public static UInt64 AdjustCollidingEntry(CalendarEntry AdjustedEntry, CalendarEntry CollidingEntry)
        {
            return CalendarEntryDB.AdjustCollidingEntry(AdjustedEntry, CollidingEntry);
        }

        /// <summary>
        /// Saves an entry and then updates the caches. The entry is read by ID before the save so
        /// its old state can be paired with the saved one in TemporarySavedEntry. The save returns
        /// the ID that is reloaded, which may differ from calEntry.ID. Shadow balances are
        /// recomputed from the passed-in calEntry, not from the reloaded entry.
        /// </summary>
        public static UInt64 SetCalendarEntry(CalendarEntry calEntry, string calEntryChange, ref string message, bool withMsgBox = true, bool exceeds = false, string mailChange = "", Dictionary<CustomField, string> userFieldValues = null, bool isAlwaysAllowed = false, CalendarEntry firstEntry = null, bool sendMails = true)
        {
            CalendarEntry originalEntry = GetCalendarEntryByID(calEntry.ID);
            UInt64 newId = CalendarEntryDB.SetCalendarEntry(calEntry, calEntryChange, ref message, withMsgBox, exceeds, mailChange, userFieldValues, isAlwaysAllowed, firstEntry, sendMails);
            // When zeAktiv is set, the other module's entry cache drops calEntry.ID, the ID the
            // caller passed, not newId.
            if (GlobalCache.Instance.zeAktiv)
            {
                Evrolor.Zeiterfassung.Database.SingletoneUM4.Instance.am.CalEntryCache_removeId(calEntry.ID);
            }
            CalendarEntry newEntry = GetCalendarEntryByID(newId);
            // A save that leaves the status at CREATE updates neither the light cache nor
            // TemporarySavedEntry; any other status refreshes the light entry and records the pair
            // of original and new entry.
            if(newEntry.ActualStatus != "CREATE")
            {
                UpdateLightCalendarEntriesCache(newEntry);
                GlobalCache.Instance.TemporarySavedEntry.Add(new KeyValuePair<CalendarEntry, CalendarEntry>(originalEntry, newEntry));
            }
            // \\ Schattenbuchungen aktualisieren //
            if(calEntry.Type.CalClass != "ZE_MOD_ABSENCE_DAYS" && calEntry.Type.CalClass != "ZE_MOD_AUSZAHLUNG")
            {
                // Entries whose type class is ZE_MOD_ABSENCE_DAYS or ZE_MOD_AUSZAHLUNG skip this
                // recalculation; every other class triggers it after each save, including a save
                // that leaves the status at CREATE.
                UeberstundenService.SchattenArbeitszeitsaldoNachCalEntry(calEntry);
            }
            return newId;
        }

        /// <summary>
        /// Refreshes one entry in the light cache only if at least one month it touches is already
        /// marked in EntryCacheInfo; otherwise nothing changes and the entry arrives with the next
        /// fill. The old light entry with the same ID is removed and a new one built from the full
        /// entry is added, without the status and type filters that FillLightCalendarEntriesCache
        /// applies.
        /// </summary>
        public static void UpdateLightCalendarEntriesCache(CalendarEntry entry)
        {
            string target;
            // Here neverLoaded turns true when some covered month is already loaded.
            bool neverLoaded = false;
            // Steps month by month from the first of EntryStart's month. An entry from the 20th of
            // one month to the 5th of the next checks both month keys.
            for (DateTime x = new DateTime(entry.EntryStart.Year, entry.EntryStart.Month, 1); x <= entry.EntryEnd; x = x.AddMonths(1))
            {
                target = x.Year.ToString() + "_" + x.Month.ToString();
                if (GlobalCache.Instance.EntryCacheInfo.Contains(target))
                {
                    neverLoaded = true;
                }
            }
            if(neverLoaded == true)
            {
                CalendarEntryLight compare;
                compare = GlobalCache.Instance.globalCalendarEntryLightCache.Find(e => e.Id == entry.ID);
                if (compare != null)
                {
                    GlobalCache.Instance.globalCalendarEntryLightCache.Remove(compare);
                }
                compare = ReplaceWithAbsencePresence(new CalendarEntryLight(entry));
                GlobalCache.Instance.globalCalendarEntryLightCache.Add(compare);
            }
        }

        /// <summary>
        /// Looks up the change before the current one; when there is none, nothing is saved and 0
        /// is returned. Otherwise that change's ChangeID is used as the change string in this
        /// class's SetCalendarEntry, so the cache updates of a normal save apply.
        /// </summary>
        public static UInt64 SetCalendarEntryToPreviousStatus(CalendarEntry calEntry, ref string message)
        {
            UInt64 entryId = 0;
            CalendarEntryChange previousChange = CalendarEntryDB.GetEntryPreviousChange(calEntry.ID);
            if (previousChange != null)
            {
                entryId = CalendarEntryService.SetCalendarEntry(calEntry, previousChange.ChangeID, ref message);
            }
            return entryId;
        }

        public static UInt64 SetSerialCalendarEntry(CalendarEntrySerial serial)
        {
            return CalendarEntryDB.SetSerialCalendarEntry(serial);
        }

        public static void SaveOtherDeputys(CalendarEntry calEntry)
        {
            CalendarEntryDB.SaveOtherDeputys(calEntry);
        }

        public static UInt64 SetCalendarEntrySerialID(CalendarEntry calEntry, UInt64 serialID)
        {
            return CalendarEntryDB.SetCalendarEntrySerialID(calEntry, serialID);
        }

        public static void InsertActionInfo(ActionMessageEX action)
        {
            CalendarEntryDB.InsertActionInfo(action);
        }

        public static string GetHasBeenInformed()
        {
            return CalendarEntryDB.GetHasBeenInformed();
        }

        public static void ClearActionMessageList()
        {
            CalendarEntryDB.ClearActionMessageList();
        }

        public static CalendarEntryList GetCalendarEntriesOfDeputies(IEnumerable<AbsenceUser> deputies, DateTime startDate, DateTime endDate, bool adjustDates = true, bool doNotCache = false, bool preFillCache = false)
        {
            return CalendarEntryDB.GetCalendarEntriesOfDeputies(deputies, startDate, endDate, adjustDates, doNotCache, preFillCache);
        }

        /// <summary>
        /// Wraps the ID in an AbsenceUser that has only ID set, so the list query runs for exactly
        /// one deputy.
        /// </summary>
        public static CalendarEntryList GetCalendarEntriesOfDeputies(UInt64 deputyId, DateTime startDate, DateTime endDate, bool adjustDates = true, bool doNotCache = false, bool preFillCache = false)
        {
            List<AbsenceUser> deputie = new List<AbsenceUser>();
            AbsenceUser user = new AbsenceUser();
            user.ID = deputyId;
            deputie.Add(user);
            return CalendarEntryDB.GetCalendarEntriesOfDeputies(deputie, startDate, endDate, adjustDates, doNotCache, preFillCache);
        }

        public static EvroLor.Utils.EntryCreationWarningLevel TestSkillAttendanceOnDates(List<DateTime> dates, Dictionary<UInt64, List<Tuple<DateTime, DateTime>>> userExclusionsTimespans)
        {
            return CalendarEntryDB.TestSkillAttendanceOnDates(dates, userExclusionsTimespans);
        }

        public static bool CheckCalendarEntryAction(CalendarEntry calEntry, string calEntryChange, ref string message, bool withMsg = true)
        {
            return CalendarEntryDB.CheckCalendarEntryAction(calEntry, calEntryChange, ref message, withMsg);
        }

        /// <summary>
        /// The light entry is turned into a full CalendarEntry by reloading it through its Id,
        /// which costs one database read per check.
        /// </summary>
        public static bool CheckCalendarEntryAction(Evrolor.Common.CalendarEntryLight calEntry, string calEntryChange, ref string message, bool withMsg = true)
        {
            return CalendarEntryDB.CheckCalendarEntryAction(CalendarEntryService.GetCalendarEntryByID(calEntry.Id), calEntryChange, ref message, withMsg);
        }

        public static EntryCreationWarningLevel TestEntryCreateRights(CalendarEntry calendarEntryTemplate, AbsenceUser entryUser, IEnumerable<EvroLor.UserManagement.User> seriesUsers)
        {
            return CalendarEntryDB.TestEntryCreateRights(calendarEntryTemplate, entryUser, seriesUsers);
        }

        /// <summary>
        /// The database check runs first. The type limit is checked only when that result is OK,
        /// the type allows a limit and LimitValue is set, so a warning or refusal from the database
        /// is returned unchanged.
        /// </summary>
        public static EntryCreationWarningLevel EntryExceeds(CalendarEntry calEntryTemplate, AbsenceUser usr)
        {
            EntryCreationWarningLevel returnValue = CalendarEntryDB.EntryExceeds(calEntryTemplate, usr);
            if (calEntryTemplate.Type.LimitPossible == true && returnValue == EntryCreationWarningLevel.OK)
            {
                if (calEntryTemplate.Type.LimitValue != null)
                {
                    returnValue = EntryExceedsLimit(calEntryTemplate, usr);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Tests the entry against its type's limit in one of two ways. With LimitType 1, the days
        /// of all same-type entries of the user in the entry's start year are summed with this
        /// entry's days; otherwise only this entry's TotalLengthInDays counts. When the limit is
        /// exceeded, an ActionMessageEX with a localized text goes to InsertActionInfo, and the
        /// return value follows the type's NotificationTypeWarningLevel.
        /// </summary>
        public static EntryCreationWarningLevel EntryExceedsLimit(CalendarEntry calendarEntry, AbsenceUser absenceUser)
        {
            EntryCreationWarningLevel returnValue = EntryCreationWarningLevel.OK;
            Int32 year = calendarEntry.EntryStart.Year;
            // The cast needs LimitValue to hold a value; EntryExceeds checks it for null before
            // calling, and direct callers must do the same.
            decimal limitValue = (decimal)calendarEntry.Type.LimitValue;
            if (calendarEntry.Type.LimitType == 1)
            {
                // Statistics are requested for the year of EntryStart only, so an entry crossing
                // into the next year counts wholly against its start year.
                DateTime endYear = AbsenceManagementUtil.EndOfYear(year);
                VacationYearStatistics vacationStatistics = MitarbeiterService.GetVacationYearStatisticsForUserWithIDAddMissing(absenceUser.ID, year, endYear);
                // \\ DIe einträge daten können aktualisiert weren sein, deswegen treten eine berechnung vor dem test //
                calendarEntry.EntryDays = EvroLor.CommonDatabase.SingletoneUM.Instance.am.EntryDaysCalculate(calendarEntry);

                decimal vacationCounter = 0;
                // Existing non-deleted entries of the same type in the year are summed, less the
                // entry being edited, whose days are counted through EntryDays below.
                foreach (CalendarEntry entry in vacationStatistics.UserEntries)
                {
                    if (entry.Type.ID == calendarEntry.Type.ID && !entry.IsDeleted && entry.ID != calendarEntry.ID)
                    {
                        vacationCounter += entry.TotalLengthInWorkDays;
                    }
                }
                // Each day adds its DayMultiplier rather than 1. Example: a limit of 10, same-type
                // entries of the year worth 7 work days, and a new entry whose days have
                // multipliers 1, 1, 1 and 0.5 give 10.5, which exceeds the limit by 0.5.
                foreach (CalendarEntryDay entryDay in calendarEntry.EntryDays)
                {
                    vacationCounter += entryDay.DayMultiplier;
                }
                // The test is strict, so a total equal to the limit passes with OK.
                if (vacationCounter > limitValue)
                {
                    decimal valueExceeds = (vacationCounter - limitValue);
                    ActionMessageEX msg = new ActionMessageEX();
                    string msgtext = string.Format(SuiteI18N.Res("MSG_EntryExceedsLimitValueInPeriod"), limitValue, valueExceeds, year);
                    msg.AssociatedUser = absenceUser;
                    msg.ShortText = msgtext;
                    msg.LongText = msgtext;
                    // A type whose NotificationTypeWarningLevel is FORBIDDEN gets an information
                    // message and FORBIDDEN. Any other level gets a question message,
                    // BOOKING_CAN_CONTINUE, and dontAskTyp set to entryExceedsLimit.
                    if (calendarEntry.Type.NotificationTypeWarningLevel == EntryCreationWarningLevel.FORBIDDEN)
                    {
                        msg.ActionType = AType.INFORMATION;
                        returnValue = EntryCreationWarningLevel.FORBIDDEN;
                    }
                    else
                    {
                        msg.ActionType = AType.QUESTION;
                        returnValue = EntryCreationWarningLevel.BOOKING_CAN_CONTINUE;
                        msg.dontAskTyp = ActionMessageTyp.entryExceedsLimit;
                    }
                    InsertActionInfo(msg);
                    return returnValue;
                }
                return returnValue;
            }
            else
            {
                // Other entries of the user are ignored in this branch. With a limit of 5 and an
                // entry whose TotalLengthInDays is 7, the message reports 2 days over; message and
                // return value follow the same rules as the yearly branch.
                if (calendarEntry.TotalLengthInDays > limitValue)
                {
                    decimal valueExceeds = calendarEntry.TotalLengthInDays - limitValue;
                    ActionMessageEX msg = new ActionMessageEX();
                    string msgtext = string.Format(SuiteI18N.Res("MSG_EntryExceedsLimitValueInCoherent"), limitValue, valueExceeds);
                    msg.AssociatedUser = absenceUser;
                    msg.ShortText = msgtext;
                    msg.LongText = msgtext;
                    if (calendarEntry.Type.NotificationTypeWarningLevel == EntryCreationWarningLevel.FORBIDDEN)
                    {
                        msg.ActionType = AType.INFORMATION;
                        returnValue = EntryCreationWarningLevel.FORBIDDEN;
                    }
                    else
                    {
                        msg.ActionType = AType.QUESTION;
                        returnValue = EntryCreationWarningLevel.BOOKING_CAN_CONTINUE;
                        msg.dontAskTyp = ActionMessageTyp.entryExceedsLimit;
                    }
                    InsertActionInfo(msg);
                    return returnValue;
                }
                return returnValue;
            }
        }

        public static EntryCreationWarningLevel TestForDeputyCollisions(CalendarEntry calEntry, AbsenceUser entryUser, CalendarEntryList deputyEntryList)
        {
            return CalendarEntryDB.TestForDeputyCollisions(calEntry, entryUser, deputyEntryList);
        }

        public static EntryCreationWarningLevel TestForDeputyCollisionsRG(CalendarEntry calEntry)
        {
            return CalendarEntryDB.TestForDeputyCollisionsRG(calEntry);
        }

        public static EntryCreationWarningLevel TestForDeputyCollisions(CalendarEntry calEntry, AbsenceUser entryUser)
        {
            return CalendarEntryDB.TestForDeputyCollisions(calEntry, entryUser);
        }

        public static List<ActionMessageEX> GetLastActionInfo()
        {
            return CalendarEntryDB.GetLastActionInfo();
        }

        public static WorkDayList GetUserWorkDays(EvroLor.UserManagement.User user)
        {
            return CalendarEntryDB.GetUserWorkDays(user);
        }

        /// <summary>
        /// Fills serialEntry.Dates with the dates of a series defined by SerienMuster and
        /// EndDateTypCalculate, starting from StartDate. An unhandled pattern or end mode leaves
        /// StartDate alone in the list where nothing has cleared it yet, and an empty list in
        /// branches that clear it first.
        /// </summary>
        public static void CreateSerials(ref CalendarEntrySeriaDefinition serialEntry)
        {
            List<DateTime> serials = new List<DateTime>();
            serials.Add(serialEntry.StartDate);
            // currentJobDate keeps the start date for the monthly weekday loops, which skip
            // computed dates lying before it.
            DateTime currentJobDate = serials[0];
            DateTime auxDate = currentJobDate;
            int repetitions = 0;

            switch (serialEntry.SerienMuster)
            {
                #region DAY
                case SerienMusterEnum.DAY:
                    switch (serialEntry.EveryDay)
                    {
                        #region EVERYDAY
                        case EveryDayEnum.EVERYDAY:
                            switch (serialEntry.EndDateTypCalculate)
                            {
                                case EndDateTypCalculateEnum.CountRepeats:
                                    // CountRepeats adds Repeats dates after the start date, so the
                                    // series has Repeats + 1 dates. Example: a Monday start,
                                    // NumEveryDay 2 and Repeats 3 give Monday, Wednesday, Friday
                                    // and Sunday.
                                    for (int i = 1; i <= (serialEntry.Repeats); i++)
                                    {
                                        auxDate = auxDate.AddDays(serialEntry.NumEveryDay);
                                        serials.Add(auxDate);
                                    }
                                    break;
                                case EndDateTypCalculateEnum.EndDate:
                                    // The first step comes before the loop so the start date,
                                    // already in the list, is not added twice; a date equal to
                                    // EndDate is included.
                                    auxDate = auxDate.AddDays(serialEntry.NumEveryDay);
                                    while (auxDate <= serialEntry.EndDate)
                                    {
                                        serials.Add(auxDate);
                                        auxDate = auxDate.AddDays(serialEntry.NumEveryDay);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                        #endregion EVERYDAY
                        #region EVERYXWORKDAY
                        // Steps one day at a time and keeps days whose weekday is an org-unit work
                        // day; NumEveryDay is not read here. The list is cleared first, so the
                        // start date counts only if it is a work day, and Repeats is the total
                        // count. Example: work days Monday to Friday, a Saturday start and Repeats
                        // 3 give Monday, Tuesday and Wednesday.
                        case EveryDayEnum.EVERYXWORKDAY:
                            // This changes the definition itself: EveryWorkDay stays true after
                            // the call.
                            serialEntry.EveryWorkDay = true;
                            // Work days come from Facade.Instance.GetOrgUnitWorkDays, not from the
                            // work days of a particular user.
                            WorkDayList workdays = Facade.Instance.GetOrgUnitWorkDays();
                            serials.Clear();
                            repetitions = 0;
                            switch (serialEntry.EndDateTypCalculate)
                            {
                                case EndDateTypCalculateEnum.CountRepeats:
                                    while (repetitions < (serialEntry.Repeats))
                                    {
                                        if (workdays.WeekDays.Contains(auxDate.DayOfWeek))
                                        {
                                            serials.Add(auxDate);
                                            ++repetitions;
                                        }
                                        auxDate = auxDate.AddDays(1);
                                    }
                                    break;
                                case EndDateTypCalculateEnum.EndDate:
                                    while (auxDate <= serialEntry.EndDate)
                                    {
                                        if (workdays.WeekDays.Contains(auxDate.DayOfWeek))
                                        {
                                            serials.Add(auxDate);
                                        }
                                        auxDate = auxDate.AddDays(1);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                            #endregion EVERYXWORKDAY
                    }
                    break;
                #endregion DAY
                #region WEEK
                case SerienMusterEnum.WEEK:
                    // A weekly series needs at least one weekday; an empty DayList throws an
                    // ApplicationException with a localized message.
                    if(serialEntry.DayList.Count == 0)
                    {
                        throw new ApplicationException(SuiteI18N.Res("DialogdSerienVorschaMSG_AtLeastOneWeekday"));
                    }
                    repetitions = 0;
                    serials.Clear();
                    // auxDate moves to the first selected weekday on or after the start date;
                    // because DayList is not empty, this loop ends within seven days.
                    while (!serialEntry.DayList.Contains(auxDate.DayOfWeek))
                    {
                        auxDate = auxDate.AddDays(1);
                    }
                    bool dayAdded;
                    bool addWeek;
                    switch (serialEntry.EndDateTypCalculate)
                    {
                        #region CountRepeats
                        case EndDateTypCalculateEnum.CountRepeats:
                            dayAdded = false;
                            addWeek = false;
                            // Repeats is the total number of dates. Trace with DayList Monday and
                            // Wednesday, NumEveryXWeek 2, a Tuesday start and Repeats 3: Wednesday
                            // is added; the days up to Sunday pass; the Sunday jump of 8 days
                            // reaches the Monday two weeks later; that Monday and the Wednesday
                            // after it complete the three dates.
                            while (repetitions < (serialEntry.Repeats))
                            {
                                if (serialEntry.DayList.Contains(auxDate.DayOfWeek))
                                {
                                    serials.Add(auxDate);
                                    dayAdded = true;
                                    repetitions++;
                                }
                                // After the last selected day on or before Sunday has been added,
                                // the date jumps past the skipped weeks. Example: every 2nd week,
                                // Sunday + 7*(2-1) + 1 = 8 days, which is the Monday of the week
                                // after next. A series that starts on a Sunday jumps there too.
                                if (dayAdded && DayOfWeek.Sunday == auxDate.DayOfWeek)
                                {
                                    auxDate = auxDate.AddDays((7 * (serialEntry.NumEveryXWeek - 1)) + 1);
                                    addWeek = true;
                                    dayAdded = false;
                                }
                                if (!addWeek)
                                {
                                    auxDate = auxDate.AddDays(1);
                                }
                                else
                                {
                                    addWeek = false;
                                }
                            }
                            break;
                        #endregion CountRepeats
                        #region EndDate
                        // The same walk as above, but it stops after EndDate instead of after a
                        // count; a selected weekday equal to EndDate is included.
                        case EndDateTypCalculateEnum.EndDate:
                            dayAdded = false;
                            addWeek = false;
                            while (auxDate <= serialEntry.EndDate)
                            {
                                if (serialEntry.DayList.Contains(auxDate.DayOfWeek))
                                {
                                    serials.Add(auxDate);
                                    dayAdded = true;
                                }
                                if (dayAdded && DayOfWeek.Sunday == auxDate.DayOfWeek)
                                {
                                    auxDate = auxDate.AddDays((7 * (serialEntry.NumEveryXWeek - 1)) + 1);
                                    addWeek = true;
                                    dayAdded = false;
                                }
                                if (!addWeek)
                                {
                                    auxDate = auxDate.AddDays(1);
                                }
                                else
                                {
                                    addWeek = false;
                                }
                            }
                            break;
                        #endregion EndDate
                        default:
                            break;
                    }
                    break;
                #endregion WEEK
                #region MONTH
                case SerienMusterEnum.MONTH:
                    serials.Clear();
                    switch (serialEntry.EndDateTypCalculate)
                    {
                        #region CountRepeats
                        case EndDateTypCalculateEnum.CountRepeats:
                            repetitions = 0;
                            switch (serialEntry.OnMonthlyBy)
                            {
                                #region byDay
                                // byDay first moves auxDate to NumMonthDay: in the same month when
                                // the start day is earlier, in the next month when it is later,
                                // and not at all when equal. A day beyond the month's length is
                                // clamped to its last day, so NumMonthDay 31 in a 30-day month
                                // gives the 30th.
                                case OnMonthlyByEnum.byDay:
                                    if(auxDate.Day < serialEntry.NumMonthDay)
                                    {
                                        if (serialEntry.NumMonthDay > DateTime.DaysInMonth(auxDate.Year, auxDate.Month))
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, serialEntry.NumMonthDay);
                                        }
                                    }
                                    else if(auxDate.Day > serialEntry.NumMonthDay)
                                    {
                                        auxDate = auxDate.AddMonths(1);
                                        if (serialEntry.NumMonthDay > DateTime.DaysInMonth(auxDate.Year, auxDate.Month))
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, serialEntry.NumMonthDay);
                                        }
                                    }
                                    // NumMonthX - 1 further months are added before the first
                                    // date. With NumMonthX 1 the aligned date is itself the first
                                    // occurrence; with NumMonthX 3 the first occurrence lies two
                                    // months after it.
                                    auxDate = auxDate.AddMonths(serialEntry.NumMonthX - 1);
                                    while (repetitions < (serialEntry.Repeats))
                                    {
                                        serials.Add(auxDate);
                                        repetitions++;
                                        // Each step adds NumMonthX months and then sets the day to
                                        // NumMonthDay again, clamped to the month length. The
                                        // reset matters after a clamp: NumMonthDay 31 with
                                        // NumMonthX 1 gives the 31st of January, the last day of
                                        // February and then the 31st of March, where AddMonths
                                        // alone would have stayed on the 28th or 29th.
                                        auxDate = auxDate.AddMonths(serialEntry.NumMonthX);
                                        if (serialEntry.NumMonthDay > DateTime.DaysInMonth(auxDate.Year, auxDate.Month))
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, serialEntry.NumMonthDay);
                                        }
                                    }
                                    break;
                                #endregion byDay
                                #region byWeekDay
                                case OnMonthlyByEnum.byWeekDay:
                                    while (auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                    {
                                        auxDate = auxDate.AddDays(1);
                                    }
                                    auxDate = new DateTime(auxDate.Year, auxDate.Month, 1);
                                    if (serialEntry.MonthDay < 4)
                                    {
                                        auxDate = auxDate.AddDays(7 * serialEntry.MonthDay);
                                    }
                                    else
                                    {
                                        auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        while (auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                        {
                                            auxDate = auxDate.AddDays(-1);
                                        }
                                    }
                                    // A date is added only if it is not before the start date, and
                                    // skipped dates do not count towards Repeats. The next date is
                                    // taken from the first of the month NumMonthXByWeekDay months
                                    // later. With MonthDay below 4, it is that month's first
                                    // WeekDaySelect plus 7 * MonthDay days, so MonthDay 1 with a
                                    // first Tuesday on the 3rd gives the 10th. Otherwise it is the
                                    // month's last WeekDaySelect, found by walking back from its
                                    // last day.
                                    while (repetitions < (serialEntry.Repeats))
                                    {
                                        if(auxDate >= currentJobDate)
                                        {
                                            serials.Add(auxDate);
                                            ++repetitions;
                                        }
                                        auxDate = auxDate.AddMonths(serialEntry.NumMonthXByWeekDay);
                                        auxDate = new DateTime(auxDate.Year, auxDate.Month, 1);
                                        while (auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                        {
                                            auxDate = auxDate.AddDays(1);
                                        }
                                        if (serialEntry.MonthDay < 4)
                                        {
                                            auxDate = auxDate.AddDays(7 * serialEntry.MonthDay);
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                            while (auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                            {
                                                auxDate = auxDate.AddDays(-1);
                                            }
                                        }
                                    }
                                    break;
                                #endregion byWeekDay
                            }
                            break;
                        #endregion CountRepeats
                        #region EndDate
                        case EndDateTypCalculateEnum.EndDate:
                            switch (serialEntry.OnMonthlyBy)
                            {
                                #region byDay
                                case OnMonthlyByEnum.byDay:
                                    if (auxDate.Day < serialEntry.NumMonthDay)
                                    {
                                        if (serialEntry.NumMonthDay > DateTime.DaysInMonth(auxDate.Year, auxDate.Month))
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, serialEntry.NumMonthDay);
                                        }
                                    }
                                    else if (auxDate.Day > serialEntry.NumMonthDay)
                                    {
                                        auxDate = auxDate.AddMonths(1);
                                        if (serialEntry.NumMonthDay > DateTime.DaysInMonth(auxDate.Year, auxDate.Month))
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, serialEntry.NumMonthDay);
                                        }
                                    }
                                    auxDate = auxDate.AddMonths(serialEntry.NumMonthX - 1);
                                    // This loop stops before EndDate, so an occurrence falling
                                    // exactly on EndDate is left out, unlike in the daily and
                                    // weekly end-date loops.
                                    while (auxDate < serialEntry.EndDate)
                                    {
                                        serials.Add(auxDate);
                                        auxDate = auxDate.AddMonths(serialEntry.NumMonthX);
                                        if (serialEntry.NumMonthDay > DateTime.DaysInMonth(auxDate.Year, auxDate.Month))
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, serialEntry.NumMonthDay);
                                        }
                                    }
                                    break;
                                #endregion byDay
                                #region byWeekDay
                                case OnMonthlyByEnum.byWeekDay:
                                    while (auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                    {
                                        auxDate = auxDate.AddDays(1);
                                    }
                                    auxDate = new DateTime(auxDate.Year, auxDate.Month, 1);
                                    if(serialEntry.MonthDay < 4)
                                    {
                                        auxDate = auxDate.AddDays(7 * serialEntry.MonthDay);
                                    }
                                    else
                                    {
                                        auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                        while(auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                        {
                                            auxDate = auxDate.AddDays(-1);
                                        }
                                    }
                                    // Uses the same next-date rule as the counted weekday loop:
                                    // dates before the start are skipped, and the loop also ends
                                    // before EndDate.
                                    while (auxDate < serialEntry.EndDate)
                                    {
                                        if (auxDate >= currentJobDate)
                                        {
                                            serials.Add(auxDate);
                                        }
                                        auxDate = auxDate.AddMonths(serialEntry.NumMonthXByWeekDay);
                                        auxDate = new DateTime(auxDate.Year, auxDate.Month, 1);
                                        while (auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                        {
                                            auxDate = auxDate.AddDays(1);
                                        }
                                        if (serialEntry.MonthDay < 4)
                                        {
                                            auxDate = auxDate.AddDays(7 * serialEntry.MonthDay);
                                        }
                                        else
                                        {
                                            auxDate = new DateTime(auxDate.Year, auxDate.Month, DateTime.DaysInMonth(auxDate.Year, auxDate.Month));
                                            while (auxDate.DayOfWeek != serialEntry.WeekDaySelect)
                                            {
                                                auxDate = auxDate.AddDays(-1);
                                            }
                                        }
                                    }
                                    break;
                                #endregion byWeekDay
                            }
                            break;
                        #endregion EndDate
                        default:
                            break;
                    }
                    break;
                #endregion MONTH
                default:
                    break;
            }
            // The finished list replaces Dates on the definition; apart from EveryWorkDay in the
            // work-day branch, nothing else on it changes.
            serialEntry.Dates = serials;
        }
        
        /// <summary>
        /// Builds a CalendarEntry carrying only the ID, because the database call takes an entry
        /// object, then wraps each returned UserMessage in a UserMessageVer2 in the same order.
        /// </summary>
        public static List<UserMessageVer2> GetUserMessagesByCalEntry(UInt64 calEntryId)
        {
            EvroLor.Utils.CalendarEntry calEntry = new EvroLor.Utils.CalendarEntry();
            calEntry.ID = calEntryId;
            List<UserMessageVer2> usermessages = new List<UserMessageVer2>();
            foreach (EvroLor.Utils.UserMessage userMessage in CalendarEntryDB.GetUserMessagesByCalEntry(calEntry))
            {
                UserMessageVer2 uv2 = new UserMessageVer2(userMessage);
                usermessages.Add(uv2);
            }
            return usermessages;
        }

        /// <summary>
        /// A passed entry is used as it is; without one, a non-zero ID loads the entry first. With
        /// neither an entry nor an ID, string.Empty is returned without asking the database.
        /// </summary>
        public static string CheckIfCancelOrCancelApplication(CalendarEntry calEntry = null, UInt64 calEntryId = 0)
        {
            if(calEntry == null && calEntryId != 0)
            {
                calEntry = CalendarEntryService.GetCalendarEntryByID(calEntryId);
            }
            if(calEntry == null && calEntryId == 0)
            {
                return string.Empty;
            }
            return CalendarEntryDB.CheckIfCancelOrCancelApplication(calEntry);
        }

        public static CalendarEntry GetErsteCalendarEntry()
        {
            return CalendarEntryDB.GetErsteCalendarEntry();
        }

        /// <summary>
        /// Flags a light entry as restricted in place and returns the same object. Types with
        /// IgnoreVisibleALTA set are never flagged; for other types, IsRestricted becomes true when
        /// the logged user may not view the entries of the entry's user or may not view it as a
        /// sickness entry. This method only sets the flag and never clears it.
        /// </summary>
        public static Evrolor.Common.CalendarEntryLight ReplaceWithAbsencePresence(Evrolor.Common.CalendarEntryLight calEntry)
        {
            if(!calEntry.LightType.IgnoreVisibleALTA)
            {
                if (MitarbeiterService.MayViewEntriesOfUser(calEntry.UserId) == false || CalendarEntryService.MayViewSicknessEntry(calEntry) == false)
                {
                    calEntry.IsRestricted = true;
                }
            }
            return calEntry;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: a logged user with ID 0, a type
        /// that is not sickness, a type with IgnoreVisibleALTA, the ViewAllAbsenceSicknessInfo
        /// right, and the user's own entry all allow viewing. After that, org-unit levels decide.
        /// The result depends on UserOrgUnitId being set on the light entry, which
        /// FillLightCalendarEntriesCache does before calling this.
        /// </summary>
        public static bool MayViewSicknessEntry(Evrolor.Common.CalendarEntryLight calEntry)
        {
            if (MitarbeiterService.GetLoggedUser().ID == 0ul)
            {
                return true;
            }
            if (calEntry.LightType.IsSickness == false)
            {
                return true;
            }
            if (calEntry.LightType.IgnoreVisibleALTA == true)
            {
                return true;
            }
            if (MitarbeiterService.GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.ViewAllAbsenceSicknessInfo)))
            {
                return true;
            }
            if (MitarbeiterService.GetLoggedUser().ID == calEntry.UserId)
            {
                return true;
            }
            // Inside the entry user's own org unit, only the logged user's OrgUnitLevel counts: 1
            // or 2 allows viewing, and any other level falls through to false.
            if (MitarbeiterService.GetLoggedUser().OrgUnit.ID == calEntry.UserOrgUnitId)
            {
                if (MitarbeiterService.GetLoggedUser().OrgUnitLevel == 1 || MitarbeiterService.GetLoggedUser().OrgUnitLevel == 2)
                {
                    return true;
                }
            }
            else
            {
                // For another unit, the entry's unit is searched in the trees of authorised org
                // units. An exception is logged and treated like a unit not found, which returns
                // false; otherwise an OrgUnitLevelOfLoggedUser of 1 or 2 allows viewing.
                AbsenceOrganisationalUnit aou = null;
                try
                {
                    aou = AbteilungService.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(calEntry.UserOrgUnitId) as AbsenceOrganisationalUnit;
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e, LogAppModul.BL);
                }
                if (aou == null)
                {
                    return false;
                }
                if (aou.OrgUnitLevelOfLoggedUser == 1 || aou.OrgUnitLevelOfLoggedUser == 2)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Returns the cached light entry for the ID, fetching and caching it on a miss unless
        /// needCacheUpdate is false, in which case a miss returns null. An entry fetched here is
        /// cached as the database returns it, without the name, org unit and restriction handling
        /// of FillLightCalendarEntriesCache, which later skips its ID as already cached.
        /// </summary>
        public static Evrolor.Common.CalendarEntryLight GetCalendarEntryLight(ulong entryId, bool needCacheUpdate = true)
        {
            if(!GlobalCache.Instance.globalCalendarEntryLightCache.Exists(c => c.Id == entryId))
            {
                if(needCacheUpdate)
                {
                    CalendarEntryLight entry = CalendarEntryDB.GetCalendarEntrieLightById(entryId);
                    if (entry != null)
                    {
                        GlobalCache.Instance.globalCalendarEntryLightCache.Add(entry);
                    }
                }
                else
                {
                    return null;
                }
            }
            return GlobalCache.Instance.globalCalendarEntryLightCache.Find(c => c.Id == entryId);
        }
        
        /// <summary>
        /// Loads each ID that SyncManager reports for the user with a separate database read and
        /// returns the entries sorted by EntryTimeStamp, oldest first; OrderBy keeps the
        /// SyncManager order for equal timestamps.
        /// </summary>
        public static List<CalendarEntry> GetCalendarEntryAfterTime(ulong userId)
        {
            List<CalendarEntry> cel = new List<CalendarEntry>();
            CalendarEntry ce;
            foreach(ulong id in SyncManager.GetCalendarEntryId_AfterTime(userId))
            {
                ce = CalendarEntryService.GetCalendarEntryByID(id);
                cel.Add(ce);
            }
            cel = cel.OrderBy(c => c.EntryTimeStamp).ToList();
            return cel;
        }

        /// <summary>
        /// Checks edit rights in a fixed order, and the first decisive rule wins. ID 0 is allowed
        /// without a lookup, and an ID with no light entry is refused. With allowRemoved false,
        /// entries in CANCELATION, DISAPPROVAL or DEPUTYDISAPPROVAL are refused before any user
        /// check; CANCELAPPROVAL is not among them.
        /// </summary>
        public static bool MayEditEntry(ulong entryId, bool allowRemoved = true)
        {
            if (entryId == 0)
            {
                return true;
            }
            // GetCalendarEntryLight is called with its default needCacheUpdate, so a miss adds the
            // fetched entry to the shared cache.
            Evrolor.Common.CalendarEntryLight entry = GetCalendarEntryLight(entryId);
            if (entry == null)
            {
                return false;
            }
            if (allowRemoved == false)
            {
                if (entry.ActualStatus.StringId == "CANCELATION" || entry.ActualStatus.StringId == "DISAPPROVAL" || entry.ActualStatus.StringId == "DEPUTYDISAPPROVAL")
                {
                    return false;
                }
            }
            // A logged user with ID 0 may edit any entry that passed the checks above.
            if (MitarbeiterService.GetLoggedUser().ID == 0)
            {
                return true;
            }
            // An entry of an invisible type needs the ViewInvisibleAbsence right before any edit
            // right is considered.
            if (!entry.LightType.Visible && !MitarbeiterService.GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.ViewInvisibleAbsence)))
            {
                return false;
            }
            // EditAllAbsenceOfThisOrgUnit allows editing when the entry's org unit is in the
            // logged user's authorised trees; when it is not, the checks below still run.
            if (MitarbeiterService.GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.EditAllAbsenceOfThisOrgUnit)))
            {
                if (AbteilungService.GetAuthOrgUnits(true).IDExistsInTrees(entry.UserOrgUnitId))
                {
                    return true;
                }
            }
            // Inside the logged user's own unit, level 2 allows editing outright, level 1 needs
            // EditAbsenceInSubunitOfOwnOrgUnit, and any level passes with EditAbsenceOfOwnOrgUnit.
            if (entry.UserOrgUnitId == MitarbeiterService.GetLoggedUser().OrgUnit.ID)
            {
                if (MitarbeiterService.GetLoggedUser().OrgUnitLevel == 2)
                {
                    return true;
                }
                else if (MitarbeiterService.GetLoggedUser().OrgUnitLevel == 1 && MitarbeiterService.GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.EditAbsenceInSubunitOfOwnOrgUnit)))
                {
                    return true;
                }
                else if (MitarbeiterService.GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.EditAbsenceOfOwnOrgUnit)))
                {
                    return true;
                }
            }
            else
            {
                // For another unit, the entry's unit must be found in the authorised trees, and a
                // lookup exception is logged and leads to false. There, OrgUnitLevelOfLoggedUser 2
                // allows editing, level 1 needs EditAbsenceInSubunitOfOwnOrgUnit, and
                // EditAllAbsenceOfThisOrgUnit allows it at any level.
                AbsenceOrganisationalUnit rootAbsenceUnit = null;
                try
                {
                    rootAbsenceUnit = AbteilungService.GetAuthOrgUnits(true).GetOrganisationalUnitByIDInTrees(entry.UserOrgUnitId) as AbsenceOrganisationalUnit;
                }
                catch (Exception e)
                {
                    AppLogManager.Error(e, LogAppModul.BL);
                }
                if (rootAbsenceUnit != null)
                {
                    if (rootAbsenceUnit.OrgUnitLevelOfLoggedUser == 2)
                    {
                        return true;
                    }
                    else if (rootAbsenceUnit.OrgUnitLevelOfLoggedUser == 1 && MitarbeiterService.GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.EditAbsenceInSubunitOfOwnOrgUnit)))
                    {
                        return true;
                    }
                    else if (MitarbeiterService.GetLoggedUser().HasAuthorisation(EnumUtil.Description(UM4Right.EditAllAbsenceOfThisOrgUnit)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an entry from the ID alone for the database call; nothing here updates the light
        /// cache or EntryCacheInfo.
        /// </summary>
        public static bool DeleteCalendarEntry(UInt64 entryId)
        {
            CalendarEntry entry = new CalendarEntry(entryId);
            return CalendarEntryDB.DeleteCalendarEntry(entry);
        }

        public static UInt64 SetManualOverTimeEntry(CalendarEntry calEntry, bool overTimeMade, string calEntryChange)
        {
            return CalendarEntryDB.SetManualOverTimeEntry(calEntry, overTimeMade, calEntryChange);
        }
        
        public static void SaveNewVisibleStatus(UInt64 entryId, bool newVisible)
        {
            CalendarEntryDB.SaveNewVisibleStatus(entryId, newVisible);
        }

        public static void AddLog(string Text, UInt64 logKontextId, LogKontextTyp logKontextTyp, LogKategorie logKategorie)
        {
            CalendarEntryDB.AddLog(Text, logKontextId, logKontextTyp, logKategorie);
        }

        public static void EntryDayTimeErrorCorectur(ulong entryId, string newEntryDayTimeId)
        {
            CalendarEntryDB.EntryDayTimeErrorCorectur(entryId, newEntryDayTimeId);
        }

        public static void SetOverTimeMinutes(ulong entryId, int overTimeMinutes)
        {
            CalendarEntryDB.SetOverTimeMinutes(entryId, overTimeMinutes);
        }

        public static int SetNewCalendarEntryGroup()
        {
            return CalendarEntryDB.SetNewCalendarEntryGroup();
        }

        public static void UpdateCalendarEntryGroup(int calendarEntryGroupId)
        {
            CalendarEntryDB.UpdateCalendarEntryGroup(calendarEntryGroupId);
        }

        public static List<CalendarEntry> GetCalendarEntrysInyGroup(int calendarEntryGroupId)
        {
            return CalendarEntryDB.GetCalendarEntrysInyGroup(calendarEntryGroupId);
        }

        public static List<CalendarEntry> GetCalendarEntrysInySerial(UInt64 calendarEntrySerialId)
        {
            return CalendarEntryDB.GetCalendarEntrysInySerial(calendarEntrySerialId);
        }

        /// <summary>
        /// Ermittelt die Buchungen der Auszahlung(-1) bzw. des Freizeitausgleich(-5)
        /// </summary>
        /// <param name="mitarbeiter">Der Mitarbeiter</param>
        /// <param name="UeEintragArt">-1 Auszahlung oder -5 Freizeitausgleich</param>
        public static ObservableCollection<EvroLor.Utils.CalendarEntry> GetPaymentsAndLeisureBalancing(Evrolor.Zeiterfassung.Data.Mitarbeiter mitarbeiter, int UeEintragArt, DateTime? von, DateTime? bis, bool nurMit0Stunden)
        {
            return SingletonBusinessFacade.Instance.GetPaymentsAndLeisureBalancing(mitarbeiter, UeEintragArt, von, bis, nurMit0Stunden);
        }

        /// <summary>
        /// Cuts calendarEntry's range out of firstEntry. firstEntry is cancelled, and up to two new
        /// entries are created for the parts before and after the range, each raised again to
        /// firstEntry's status. Example with full days: firstEntry from the 1st to the 10th and
        /// calendarEntry from the 4th to the 6th give new entries from the 1st to the 3rd and from
        /// the 7th to the 10th. calendarEntry itself is not saved, and the method always returns
        /// true.
        /// </summary>
        public static bool ChangeCalendarEntry(CalendarEntry calendarEntry, CalendarEntry firstEntry)
        {
            bool returnValue = true;
            bool werStorniert = true;
            
            List<CalendarEntry> views = new List<CalendarEntry>();
            views.Add(firstEntry);
            string message = "";
            // The clones and the status are taken before the cancellation is sent, so both parts
            // start from firstEntry as it was passed in.
            CalendarEntry obereEntry = firstEntry.DeepClone();
            CalendarEntry untereEntry = firstEntry.DeepClone();
            string entryZumAnlegen = firstEntry.ActualStatus;
            bool isAlwaysAllowed = false;
            
            // The cancellation goes to CalendarEntryDB directly, so the cache work done by this
            // class's SetCalendarEntry does not run for it.
            EvroLor.CommonDatabase.CalendarEntryDB.SetCalendarEntry(firstEntry, "CANCELATION", ref message, true, false, "", null, false, null, isAlwaysAllowed);

            // ID 0 makes the following save create a new record rather than change firstEntry.
            obereEntry.ID = 0;
            obereEntry.EntryEnd = calendarEntry.EntryStart.AddDays(-1);
            // When calendarEntry starts in the afternoon, its first day stays in the upper part,
            // which then ends in the morning of that day. If that leaves a one-day part, it
            // becomes a plain MORNING entry with both half-day flags cleared; otherwise
            // EndVormittag marks the half day at its end.
            if (calendarEntry.StartNachmittag || calendarEntry.EntryDayTime.ID == "AFTERNOON")
            {
                obereEntry.EntryEnd = obereEntry.EntryEnd.AddDays(1);
                if (obereEntry.EntryStart == obereEntry.EntryEnd)
                {
                    obereEntry.EntryDayTime = new CalendarEntryDayTime("MORNING", "");
                    obereEntry.EndVormittag = false;
                    obereEntry.StartNachmittag = false;
                }
                else
                {
                    obereEntry.EndVormittag = true;
                }
            }
            else
            {
                obereEntry.EndVormittag = false;
            }
            // The upper part is created only when its range is not empty. If calendarEntry starts
            // as a full day on firstEntry's first day, EntryEnd lands before EntryStart and
            // nothing is created.
            if (obereEntry.EntryStart <= obereEntry.EntryEnd)
            {
                string message2 = "";
                obereEntry.ChangeEntries.Clear();
                // CREATE is saved first and its returned ID is stored, so the status save that
                // follows acts on the new record; a 250 millisecond pause separates the two saves.
                obereEntry.ID = Facade.Instance.SetCalendarEntry(obereEntry, "CREATE", ref message2, true, false, "", null, werStorniert);
                System.Threading.Thread.Sleep(250);
                // The original status is applied again only when it is set and differs from
                // CREATE; a firstEntry that was only created stays at CREATE.
                if (!string.IsNullOrWhiteSpace(entryZumAnlegen) && entryZumAnlegen != "CREATE")
                {
                    string message3 = "";
                    obereEntry.ID = Facade.Instance.SetCalendarEntry(obereEntry, entryZumAnlegen, ref message3, true, false, "", null, werStorniert, null, isAlwaysAllowed);
                }
            }

            untereEntry.ID = 0;
            untereEntry.EntryStart = calendarEntry.EntryEnd.AddDays(1);
            // Mirrors the upper part. When calendarEntry ends in the morning, the afternoon of its
            // last day goes to the lower part. That part becomes a plain AFTERNOON entry when only
            // that day remains, and otherwise starts with StartNachmittag set.
            if (calendarEntry.EndVormittag || calendarEntry.EntryDayTime.ID == "MORNING")
            {
                untereEntry.EntryStart = untereEntry.EntryStart.AddDays(-1);
                if (untereEntry.EntryStart == untereEntry.EntryEnd)
                {
                    untereEntry.EntryDayTime = new CalendarEntryDayTime("AFTERNOON", "");
                    untereEntry.EndVormittag = false;
                    untereEntry.StartNachmittag = false;
                }
                else
                {
                    untereEntry.StartNachmittag = true;
                }
            }
            else
            {
                untereEntry.StartNachmittag = false;
            }
            // Created only when the lower range is not empty, with the same CREATE-then-status
            // sequence as the upper part.
            if (untereEntry.EntryEnd >= untereEntry.EntryStart )
            {
                string message4 = "";
                untereEntry.ChangeEntries.Clear();
                untereEntry.ID = Facade.Instance.SetCalendarEntry(untereEntry, "CREATE", ref message4, true, false, "", null, werStorniert);
                System.Threading.Thread.Sleep(250);
                if (!string.IsNullOrWhiteSpace(entryZumAnlegen) && entryZumAnlegen != "CREATE")
                {
                    string message5 = "";
                    untereEntry.ID = Facade.Instance.SetCalendarEntry(untereEntry, entryZumAnlegen, ref message5, true, false, "", null, werStorniert, null, isAlwaysAllowed);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Decides what the import does with a sickness entry by comparing it with the user's other
        /// non-deleted entries that collide with it. A same-type entry with exactly the same start
        /// and end gives LangerEixistiert. Otherwise, any colliding same-type entry or any
        /// colliding entry whose type prioritaet is above 2 gives Andern, and no such entry gives
        /// Erstellen.
        /// </summary>
        private static EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio CheckCalenderEntryPrio(CalendarEntry krankEntry, ref Import_eAU_Details report)
        {
            // A null result from the query is treated as an empty list.
            List<CalendarEntry> calendarEntryList = Facade.Instance.GetCalendarEntriesOfUser(krankEntry.User.ID, krankEntry.EntryStart, krankEntry.EntryEnd, true, true, true);
            if (calendarEntryList == null)
            {
                calendarEntryList = new List<CalendarEntry>();
            }
            foreach (CalendarEntry ce in calendarEntryList)
            {
                if (ce.ID == krankEntry.ID)
                {
                    // Only the first entry with the same ID is removed, and the break right after
                    // Remove is required: continuing a foreach over a list that was just changed
                    // would throw InvalidOperationException.
                    calendarEntryList.Remove(ce);
                    break;
                }
            }

            List<CalendarEntry> calendarEntryList1 = new List<CalendarEntry>();
            foreach (CalendarEntry ce in calendarEntryList)
            {
                if (ce.IsDeleted == false)
                {
                    calendarEntryList1.Add(ce);
                }
            }
            List<CalendarEntry> calendarEntryList2 = new List<CalendarEntry>();
            foreach (CalendarEntry ce in calendarEntryList1)
            {
                if (krankEntry.collidesWith(ce, true))
                {
                    calendarEntryList2.Add(ce);
                }
            }
            List<CalendarEntry> calendarEntryList3 = calendarEntryList2.FindAll(x => x.Type.ID == krankEntry.Type.ID);
            foreach (CalendarEntry ce in calendarEntryList3)
            {
                // An exact match on both EntryStart and EntryEnd ends the check at once and is
                // logged and reported; a same-type entry with a different range does not stop it.
                if(ce.EntryEnd == krankEntry.EntryEnd && ce.EntryStart == krankEntry.EntryStart)
                {
                    AppLogManager.Info("Krankheit von " + ce.EntryStart.ToShortDateString() + " bis " + ce.EntryEnd.ToShortDateString() + " gefunden. Erstellen beendet", LogAppModul.BL);
                    report.DetalisAdd("Krankheit von " + ce.EntryStart.ToShortDateString() + " bis " + ce.EntryEnd.ToShortDateString() + " gefunden.");
                    return EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.LangerEixistiert;
                }
            }

            EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio rt = EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.Erstellen;
            // Nothing later resets the result to Erstellen, so one qualifying entry is enough for
            // Andern.
            foreach (CalendarEntry ce in calendarEntryList2)
            {
                if (ce.Type.ID == krankEntry.Type.ID)
                {
                    AppLogManager.Info("Krankheit von " + ce.EntryStart.ToShortDateString() + " bis " + ce.EntryEnd.ToShortDateString() + " gefunden. Es wird geändert", LogAppModul.BL);
                    rt = EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.Andern;
                }
                if (ce.Type.prioritaet > 2)
                {
                    rt = EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.Andern;
                }
            }

            return rt;
        }

        /// <summary>
        /// Fits a sickness entry into the user's calendar. Overlapping entries other than
        /// krankEntry that are not deleted and have a type prioritaet of at least 3 are handled.
        /// The first of the same type is stretched to krankEntry's range and saved, later same-type
        /// entries are cancelled, and entries of other types are cancelled and recreated around the
        /// sickness range. The parts before the sickness are created first, then the sickness
        /// entry, then the parts after it. The method always returns true.
        /// </summary>
        public static bool ChangeCalendarEntry(CalendarEntry krankEntry, ref Import_eAU_Details report)
        {
            bool returnValue = true;
            // newEntry is true when krankEntry has ID 0; further down it decides whether CREATE is
            // sent before the requested status.
            bool newEntry = (krankEntry == null || krankEntry.ID == 0);
            bool werStorniert = true;
            bool isAlwaysAllowed = true;
            List<CalendarEntry> views = new List<CalendarEntry>();
            CalendarEntryList calendarEntryList = Facade.Instance.GetCalendarEntriesOfUser(krankEntry.User.ID, krankEntry.EntryStart, krankEntry.EntryEnd, true, true, false);
            string message = "";
            CalendarEntry multiCalendarEntry = null;
            foreach (CalendarEntry ce in calendarEntryList)
            {
                if (ce.ID == krankEntry.ID)
                {
                    continue;
                }
                if (ce.IsDeleted)
                {
                    continue;
                }
                // Entries with prioritaet below 3 are left untouched, whatever their type.
                if (ce.Type.prioritaet < 3)
                {
                    continue;
                }
                if (ce.Type.ID == krankEntry.Type.ID)
                {
                    bool istGefunden = false;
                    // The first same-type entry found becomes multiCalendarEntry, a clone given
                    // krankEntry's full range as an all-day entry with krankEntry's comment; every
                    // later same-type entry is cancelled instead.
                    if (multiCalendarEntry == null)
                    {
                        multiCalendarEntry = ce.DeepClone();
                        multiCalendarEntry.EntryStart = krankEntry.EntryStart;
                        multiCalendarEntry.EntryEnd = krankEntry.EntryEnd;
                        multiCalendarEntry.StartNachmittag = false;
                        multiCalendarEntry.EndVormittag = false;
                        multiCalendarEntry.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");
                        multiCalendarEntry.Comment = krankEntry.Comment;
                        // The log message uses the dates the entry had before it was stretched.
                        message = "Krankheit von " + ce.EntryStart.ToShortDateString() + " bis " + ce.EntryEnd.ToShortDateString() + " wurde geändert";
                        AppLogManager.Info(message, LogAppModul.BL);
                        report.DetalisAdd(message);
                        istGefunden = true;
                    }
                    if (!istGefunden)
                    {
                        Facade.Instance.SetCalendarEntry(ce, "CANCELATION", ref message, false, false, "", null, isAlwaysAllowed);
                        message = "Krankheit von " + ce.EntryStart.ToShortDateString() + " bis " + ce.EntryEnd.ToShortDateString() + " storniert.";
                        AppLogManager.Info(message, LogAppModul.BL);
                        report.DetalisAdd(message);
                    }
                }
                else
                {
                    // The status is read before the cancellation and kept in BeatragtStatus, so
                    // the recreated parts can be raised back to it.
                    string currenState = ce.ActualStatus;
                    Facade.Instance.SetCalendarEntry(ce, "CANCELATION", ref message, false, false, "", null, isAlwaysAllowed);
                    ce.BeatragtStatus = currenState;
                    views.Add(ce);
                }
            }
            if (multiCalendarEntry != null)
            {
                // A merged entry that is already approved is saved with CHANGE; any other is saved
                // with APPROVAL.
                if (multiCalendarEntry.ActualStatus == "APPROVAL")
                {
                    Facade.Instance.SetCalendarEntry(multiCalendarEntry, "CHANGE", ref message, false, false, "", null, isAlwaysAllowed);
                }
                else
                {
                    Facade.Instance.SetCalendarEntry(multiCalendarEntry, "APPROVAL", ref message, false, false, "", null, isAlwaysAllowed);
                }
            }
            foreach (CalendarEntry ce in views)
            {
                message = ce.Type.AbsName + " von " + ce.EntryStart.ToShortDateString() + " bis " + ce.EntryEnd.ToShortDateString() + " wurde geändert";
                AppLogManager.Info(message, LogAppModul.BL);
                report.DetalisAdd(message);
                // Each cancelled entry yields an upper part ending the day before the merged entry
                // or, without one, before krankEntry. Both start on the same date, so either way
                // the cut is at the sickness start, and the part's end is always a whole day.
                CalendarEntry obereEntry = ce.DeepClone();
                obereEntry.ID = 0;
                if (multiCalendarEntry != null)
                {
                    obereEntry.EntryEnd = multiCalendarEntry.EntryStart.AddDays(-1);
                }
                else
                {
                    obereEntry.EntryEnd = krankEntry.EntryStart.AddDays(-1);
                }
                obereEntry.EndVormittag = false;
                if (obereEntry.EntryStart <= obereEntry.EntryEnd)
                {
                    string message2 = "";
                    obereEntry.ChangeEntries.Clear();
                    // CREATE is sent first, and the saved status follows only when it is set and
                    // not CREATE, with 250 milliseconds between the two saves.
                    obereEntry.ID = Facade.Instance.SetCalendarEntry(obereEntry, "CREATE", ref message2, false, false, "", null, werStorniert, null, isAlwaysAllowed);
                    System.Threading.Thread.Sleep(250);
                    if (!string.IsNullOrWhiteSpace(ce.BeatragtStatus) && ce.BeatragtStatus != "CREATE")
                    {
                        string message3 = "";
                        obereEntry.ID = Facade.Instance.SetCalendarEntry(obereEntry, ce.BeatragtStatus, ref message3, false, false, "", null, werStorniert, null, isAlwaysAllowed);
                    }
                }
            }

            // \\ Einfügen KrankEntry //
            if (multiCalendarEntry == null)
            {
                string mess = "";
                // The sickness entry is saved only when no same-type entry was stretched. A new
                // entry gets CREATE first and then its BeatragtStatus, and a new entry whose
                // BeatragtStatus is CREATE is not saved here at all. An existing entry gets its
                // BeatragtStatus directly.
                if (newEntry == true && krankEntry.BeatragtStatus != "CREATE")
                {
                    if (krankEntry.ID == 0)
                    {
                        krankEntry.ID = Facade.Instance.SetCalendarEntry(krankEntry, "CREATE", ref mess, false, false, "", null, isAlwaysAllowed);
                        System.Threading.Thread.Sleep(250);
                    }
                    krankEntry.ID = Facade.Instance.SetCalendarEntry(krankEntry, krankEntry.BeatragtStatus, ref mess, false, false, "", null, isAlwaysAllowed);
                }
                else if (newEntry == false)
                {
                    krankEntry.ID = Facade.Instance.SetCalendarEntry(krankEntry, krankEntry.BeatragtStatus, ref mess, false, false, "", null, isAlwaysAllowed);
                }
            }


            foreach (CalendarEntry ce in views)
            {
                // Lower parts start the day after krankEntry's end, which is also the merged
                // entry's end, and never start in the afternoon; they are created only when some
                // range remains, with the same CREATE-then-status sequence.
                CalendarEntry untereEntry = ce.DeepClone();
                untereEntry.ID = 0;
                if (multiCalendarEntry != null)
                {
                    untereEntry.EntryStart = multiCalendarEntry.EntryEnd.AddDays(1);
                }
                else
                {
                    untereEntry.EntryStart = krankEntry.EntryEnd.AddDays(1);
                }
                untereEntry.StartNachmittag = false;
                if (untereEntry.EntryEnd >= untereEntry.EntryStart)
                {
                    string message4 = "";
                    untereEntry.ChangeEntries.Clear();
                    untereEntry.ID = Facade.Instance.SetCalendarEntry(untereEntry, "CREATE", ref message4, true, false, "", null, werStorniert, null, isAlwaysAllowed);
                    System.Threading.Thread.Sleep(250);
                    if (!string.IsNullOrWhiteSpace(ce.BeatragtStatus) && ce.BeatragtStatus != "CREATE")
                    {
                        string message5 = "";
                        untereEntry.ID = Facade.Instance.SetCalendarEntry(untereEntry, ce.BeatragtStatus, ref message5, true, false, "", null, werStorniert, null, isAlwaysAllowed);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Importieren vom Datei für Arbeitsunfähigkeit
        /// </summary>
        /// <param name="fileName">Datei</param>
        /// <param name="lang">Sprache für Kommentar im mainEntry</param>
        /// <returns>Bericht als DataTable</returns>
        public static StringHashMap ImporteAU(string fileName, string lang)
        {
            bool silentmode = true;
            string message = "";
            try
            {
                List<CalendarEntryType> typList = GetCalendarEntryTypes();
                CalendarEntryType krankType = null;

                int defaultTypeId;
                // The imported type comes from the IMPORT_AU_KRANK global parameter when that
                // parameter parses as the positive ID of a loaded type; a non-numeric value is
                // treated as 0 and skipped.
                if (!Int32.TryParse(Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.IMPORT_AU_KRANK), true), out defaultTypeId))
                {
                    defaultTypeId = 0;
                }
                if (defaultTypeId > 0)
                {
                    krankType = typList.Find(t => t.ID == defaultTypeId);
                }

                if (krankType == null)
                {
                    // es gibt keine global eingestellt type zum importieren
                    // erstmal Id 1 probieren
                    typList = typList.OrderBy(t => t.ID).ToList();
                    // Because the list is sorted by ID, the fallback picks the non-deleted
                    // sickness type with the lowest ID.
                    foreach (CalendarEntryType type in typList)
                    {
                        if (type.IsSickness == true && type.IsDeleted == false)
                        {
                            krankType = type;
                            break;
                        }
                    }
                }

                // Without any usable type, the import stops before the file is read.
                if (krankType == null)
                {
                    throw new Exception("'krankheit' abwesenheit nicht gefunden");
                }

                string xmlName = Path.GetFileName(fileName);

                // Each line is split on ';' without quote handling, and the first line is skipped
                // as a header. Columns are zero-based: index 3 holds the personnel number, 6 the
                // start date and 7 the end date.
                string[][] dt = File.ReadAllLines(fileName).Select(a => a.Split(';')).Skip(1).Select(line => (from col in line select col).ToArray()).ToArray();

                int row = 1;
                List<Import_eAU_Details> gebniss = new List<Import_eAU_Details>();
                foreach (string[] line in dt)
                {
                    row++;
                    Import_eAU_Details report = new Import_eAU_Details();
                    report.row = row;
                    gebniss.Add(report);
                    // A line too short for the index being read throws, which ends the whole
                    // import rather than just that row.
                    report.personalnummer = line[3];
                    // A blank personnel number or an unknown employee marks the row as nicht getan
                    // and moves on; every skipped row stays in the report.
                    if (string.IsNullOrWhiteSpace(report.personalnummer))
                    {
                        AppLogManager.Info("Personalnummer ist leer", LogAppModul.BL);
                        report.actionResult = "nicht getan";
                        continue;
                    }
                    Mitarbeiter mitar = Facade.Instance.GetMitarbeiterWithPersonnelNumber(report.personalnummer);
                    if (mitar == null)
                    {
                        message = "Mitarbeiter mit Personalnummer '" + report.personalnummer + "' nicht gefunden";
                        AppLogManager.Info(message, LogAppModul.BL);
                        report.DetalisAdd(message);
                        report.actionResult = "nicht getan";
                        continue;
                    }
                    report.fullName = mitar.FullName;

                    // Dates are parsed with DateTime.TryParse, so the current culture decides the
                    // accepted format; an unparsable start or end date skips the row.
                    if (!DateTime.TryParse(line[6], out DateTime von))
                    {
                        message = "'AU seit' Datum nicht gefunden";
                        AppLogManager.Info(message, LogAppModul.BL);
                        report.DetalisAdd(message);
                        report.actionResult = "nicht getan";
                        continue;
                    }
                    report.von = von;

                    if (!DateTime.TryParse(line[7], out DateTime bis))
                    {
                        message = "'Voraussichtlich AU bis' Datum nicht gefunden";
                        AppLogManager.Info(message, LogAppModul.BL);
                        report.DetalisAdd(message);
                        report.actionResult = "nicht getan";
                        continue;
                    }
                    report.bis = bis;
                    // The sickness entry is built as an all-day entry of the chosen type, with a
                    // localized comment in lang that carries the file name without its directory.
                    CalendarEntry calendarEntry = new CalendarEntry();
                    calendarEntry.Type = krankType;
                    calendarEntry.EntryDayTime = new CalendarEntryDayTime("ALL_DAY", "ALL_DAY");
                    calendarEntry.StartNachmittag = false;
                    calendarEntry.EndVormittag = false;
                    calendarEntry.Comment = String.Format(SuiteI18N.Res(" DialogCalendarEntryImportComment", lang), xmlName);
                    calendarEntry.EntryStart = von;
                    calendarEntry.EntryEnd = bis;
                    calendarEntry.User = mitar.AbsUser;
                    AppLogManager.Info($"KrankEntry für {mitar.FullName} vor {calendarEntry.EntryStart.ToShortDateString()} bis {calendarEntry.EntryEnd.ToShortDateString()} Erstellen gestarted", LogAppModul.BL);
                    // The entry still has ID 0 here; CheckCalenderEntryPrio decides between
                    // leaving it, creating it, or rearranging overlapping entries.
                    EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio ce = CheckCalenderEntryPrio(calendarEntry, ref report);
                    switch (ce)
                    {
                        case EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.LangerEixistiert:
                            report.actionResult = "existiert";
                            break;
                        case EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.Erstellen:
                            // The new entry is created, and 250 milliseconds later a second save
                            // approves it using the ID returned by the first.
                            calendarEntry.ID = Facade.Instance.SetCalendarEntry(calendarEntry, "CREATE", ref message, false, false, "", null, silentmode, null, true);
                            System.Threading.Thread.Sleep(250);
                            Facade.Instance.SetCalendarEntry(calendarEntry, "APPROVAL", ref message, false, false, "", null, silentmode, null, true);
                            break;
                        case EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.Andern:
                            // BeatragtStatus is set so that ChangeCalendarEntry, which treats ID 0
                            // as a new entry, sends CREATE and then APPROVAL when no same-type
                            // entry is stretched.
                            calendarEntry.BeatragtStatus = "APPROVAL";
                            ChangeCalendarEntry(calendarEntry, ref report);
                            break;
                    }
                    // Rows that were created or changed are marked erledigt, while rows with an
                    // exact match keep existiert.
                    if (ce != EvroLor.Utils.Data.Utils.EnumCheckCalenderEntryPrio.LangerEixistiert)
                    {
                        AppLogManager.Info($"KrankEntry für {mitar.FullName} vor {calendarEntry.EntryStart.ToShortDateString()} bis {calendarEntry.EntryEnd.ToShortDateString()}. Erledigt", LogAppModul.BL);
                        report.actionResult = "erledigt";
                    }
                }

                // The report is built from every data row, including rows skipped earlier as nicht
                // getan.
                return BerichtService.GetImporteAUReport(gebniss);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
    }
}
