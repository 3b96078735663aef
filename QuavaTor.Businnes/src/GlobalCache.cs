/*
 * Holds application-wide cached data in one lazily created instance: global settings, employee and
 * alias lists, per-employee settings, calendar data, org units and the logged user's leader and
 * assistant unit ids. The first read of Instance builds the object under a lock, loads global
 * settings and shadow-table parameters and reads the global start date. ResetGlobalCache drops the
 * instance so that the next read rebuilds it. FillGlobalCache reloads the employee lists and unit
 * ids in one pass, while the CacheUpdate methods evict entries so that later reads fetch them
 * again. Several properties only forward to static fields on ShadowTableManager and User, so their
 * values are shared beyond this instance.
 */
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavaTor.Businnes
{
    public class GlobalCache
    {
        #region Zeiterfassung
        /// <summary>
        /// Reads through the static instance and returns false while no global settings are
        /// available.
        /// </summary>
        public bool zeAktiv
        {
            get
            {
                if (instance.GlobaleEinstellungen == null) { return false; }
                return instance.GlobaleEinstellungen.ZeiterfassungAktiv;
            }
        }
        /// <summary>
        /// Falls back to the current time when the settings or the activation date are missing, so
        /// callers never get null, but the fallback value differs on every read.
        /// </summary>
        public DateTimeOffset zeAktivierung
        {
            get
            {
                if (instance.GlobaleEinstellungen == null) { return DateTimeOffset.Now; }
                if (instance.GlobaleEinstellungen.ZeiterfassungAktivSeit == null) { return DateTimeOffset.Now; }
                return instance.GlobaleEinstellungen.ZeiterfassungAktivSeit.Value;
            }
        }
        #endregion

        #region Cache
        /// <summary>
        /// volatile so that threads reading outside the lock see the latest reference; the second
        /// null check inside the lock keeps two threads from both creating an instance.
        /// </summary>
        private static volatile GlobalCache instance;
        private static object syncRoot = new Object();
        private GlobalCache() { }
        public static GlobalCache Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new GlobalCache();
                            instance.GlobaleEinstellungen = (GlobaleEinstellungen)EinstellungenService.ErmittleEinstellungen(0, KontextTyp.Global);
                            WorkDaysShadowService.LoadShadovTableParameters();
                            // SetGlobalStartDatum writes through the static instance, so it has to
                            // run after the assignment above.
                            instance.SetGlobalStartDatum();
                        }
                    }
                }
                return instance;
            }
        }

        public bool IsSchichtenModulAktiv { get; set; }
        
        private GlobaleEinstellungen globaleEinstellungen;
        public GlobaleEinstellungen GlobaleEinstellungen
        {
            // After CacheUpdate_Globale sets the field to null, the next read loads the global
            // settings again; the reload writes through the static instance.
            get { if (globaleEinstellungen == null) { instance.globaleEinstellungen = (GlobaleEinstellungen)EinstellungenService.ErmittleEinstellungen(0, KontextTyp.Global); } return globaleEinstellungen; }
            set { globaleEinstellungen = value; }
        }
       
        List<Mitarbeiter> _mitarbeiter;
        /// <summary>
        /// Loaded from the service on the first read and sorted by ID ascending; the setter accepts
        /// any list, and a non-null empty list stops that load.
        /// </summary>
        public List<Mitarbeiter> mitarbeiter
        {
            get
            {
                if (_mitarbeiter == null) {
                    _mitarbeiter =  MitarbeiterService.FillGlobalCacheNormalUser();
                    _mitarbeiter = _mitarbeiter.OrderBy(m => m.ID).ToList();
                }
                return _mitarbeiter;
            }
            set { _mitarbeiter = value; }
        }

        public List<Mitarbeiter> mitarbeiterAlias { get; set; }
        public bool IsWCFServiceActive { get; set; }
        
        public DateListCollection HolidaysCache { get; set; }
        #endregion

        #region Shadow-Tabelle
        /// <summary>
        /// These properties forward to static ShadowTableManager fields, so their values survive
        /// ResetGlobalCache and are the same for every instance.
        /// </summary>
        public int anzahlMonateInShadowTabelle
        {
            get { return ShadowTableManager.anzahlMonateInShadowTabelle; }
            set { ShadowTableManager.anzahlMonateInShadowTabelle = value; }
        }

        public bool IsShadowTabelleAktiviert
        {
            get { return ShadowTableManager.IsShadowTabelleAktiviert; }
            set { ShadowTableManager.IsShadowTabelleAktiviert = value; }
        }

        public DateTime ShadowTabelleStartDate
        {
            get { return ShadowTableManager.ShadowTabelleStartDate; }
            set { ShadowTableManager.ShadowTabelleStartDate = value; }
        }
        public DateTime ShadowTabelleEndDate
        {
            get { return ShadowTableManager.ShadowTabelleEndDate; }
            set { ShadowTableManager.ShadowTabelleEndDate = value; }
        }

        public bool ShadowTabelleIsOFF
        {
            get { return ShadowTableManager.ShadowTabelleIsOFF; }
            set { ShadowTableManager.ShadowTabelleIsOFF = value; }
        }
        #endregion

        #region Module sind Aktiv
        public int BisnisCacheMonthMax { get; } = 48;
        #endregion

        #region Test
        public TimeSpan GlobalTimeForTest_1 = new TimeSpan(0);
        public TimeSpan GlobalTimeForTest_2 = new TimeSpan(0);
        public TimeSpan GlobalTimeForTest_3 = new TimeSpan(0);
        public TimeSpan GlobalTimeForTest_4 = new TimeSpan(0);
        public TimeSpan GlobalTimeForTest_5 = new TimeSpan(0);
        public int GlobalTestCountIN;
        #endregion

        #region Methods

        /// <summary>
        /// Only clears the static reference: the next Instance read builds a new object and reloads
        /// global settings and the start date, while references that callers already hold still
        /// point to the old object.
        /// </summary>
        public static void ResetGlobalCache()
        {
            instance = null;
        }
        
        /// <summary>
        /// Empty but non-null lists keep the mitarbeiter getter from loading from the service until
        /// FillGlobalCache or a setter replaces them.
        /// </summary>
        public void NewInstancesInGlobalCache()
        {
            mitarbeiter = new List<Mitarbeiter>();
            mitarbeiterAlias = new List<Mitarbeiter>();
        }
        /// <summary>
        /// Replaces both lists outright, sorting employees by ID as the lazy getter does, and
        /// recomputes the logged user's unit ids at the end, so a user who lost a role there also
        /// loses it here.
        /// </summary>
        public void FillGlobalCache()
        {
            Console.WriteLine("FillGlobalCache  START");
            DateTime dt = DateTime.Now;
            mitarbeiter = MitarbeiterService.FillGlobalCacheNormalUser();
            mitarbeiter = mitarbeiter.OrderBy(m => m.ID).ToList();
            AppLogManager.Info("FillGlobalCacheNormalUser END");
            mitarbeiterAlias = MitarbeiterService.FillGlobalCacheAliasUser();
            AppLogManager.Info("FillGlobalCacheAliasUser END");

            MitarbeiterService.GetHolidays();

            FillLeaderAndAsistentUnitIds();

            Console.WriteLine("FillGlobalCache  END: " + Math.Round((DateTime.Now - dt).TotalMilliseconds).ToString());
            AppLogManager.Info("FillGlobalCache END");

        }
        public object Feiertage_lock = new object();

        public List<string> EntryCacheInfo = new List<string>();
        public List<CalendarEntryLight> globalCalendarEntryLightCache { get; set; } = new List<CalendarEntryLight>();
        public List<CalendarEntryTypeLight> globalCalendarEntryTypeLightCache { get; set; } = new List<CalendarEntryTypeLight>();
        public List<Gruppe> globalGruppeCache { get; set; } = new List<Gruppe>();

        public Dictionary<ulong, List<CalendarDate>> FeiertageDerBenutzer { get; set; } = new Dictionary<ulong, List<CalendarDate>>();
        public bool FrueherPeriodAnzeigen = true;

        public List<Int32> LoggedUserIsAssistentInUnitIds = new List<Int32>();
        public List<Int32> LoggedUserIsLeaderInUnitIds = new List<Int32>();

        /// <summary>
        /// Reflects the lists as filled by the last FillLeaderAndAsistentUnitIds call; both are
        /// empty until then, which gives false.
        /// </summary>
        public bool IsLoggedUserLeaderOrAsistent()
        {
            if (LoggedUserIsAssistentInUnitIds.Count > 0)
                return true;

            if (LoggedUserIsLeaderInUnitIds.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// The query with 1 fills the assistant list and the query with 2 fills the leader list;
        /// each list is cleared first and duplicate unit ids are skipped, so every id appears at
        /// most once per list.
        /// </summary>
        public void FillLeaderAndAsistentUnitIds()
        {
            LoggedUserIsAssistentInUnitIds.Clear();
            foreach (EvroLor.UserManagement.OrganisationalUnit unit in (List<EvroLor.UserManagement.OrganisationalUnit>)MitarbeiterService.GetLeaderOrgUnitOfUser(MitarbeiterService.GetLoggedUser().ID, 1))
            {
                if (!LoggedUserIsAssistentInUnitIds.Any(o => o == unit.ID))
                {
                    LoggedUserIsAssistentInUnitIds.Add(unit.ID);
                }
            }

            LoggedUserIsLeaderInUnitIds.Clear();
            foreach (EvroLor.UserManagement.OrganisationalUnit unit in (List<EvroLor.UserManagement.OrganisationalUnit>)MitarbeiterService.GetLeaderOrgUnitOfUser(MitarbeiterService.GetLoggedUser().ID, 2))
            {
                if (!LoggedUserIsLeaderInUnitIds.Any(o => o == unit.ID))
                {
                    LoggedUserIsLeaderInUnitIds.Add(unit.ID);
                }
            }
        }

        #region create/delete Mitarbeiter instance
        /// <summary>
        /// For an alias, builds a Mitarbeiter from the service data, marks it as an alias, attaches
        /// the unit for orgId converted to the Zeiterfassung type and appends it without checking
        /// for an existing entry, so two calls give two entries.
        /// </summary>
        public void AddMitarbeiter(UInt64 userId, Int32 orgId, Boolean IsAlias)
        {
            if (IsAlias)
            {
                Mitarbeiter ma = new Mitarbeiter(MitarbeiterService.GetMitarbeiter(userId, true, false, false));
                ma.IsAlias = true;
                Evrolor.Zeiterfassung.Data.OrganisationalUnit ou = Evrolor.CommonDatabase.Core.AbsenceManagementConversions.ToZeiterfassungOrganisationalUnit(AbteilungService.GetAbteilung(orgId));
                ma.OrgUnit = ou;
                mitarbeiterAlias.Add(ma);
            }
            else
            {
                MitarbeiterService.GetMitarbeiter(userId, true, false, false);
            };
        }
        /// <summary>
        /// For an alias, removes only the first entry that matches both user and unit; the return
        /// right after Remove ends the foreach before the changed list is enumerated again.
        /// </summary>
        public void deleteMitarbeiter(UInt64 userId, Int32 orgID, bool isAlias)
        {
            if (isAlias)
            {
                foreach (Mitarbeiter ma in mitarbeiterAlias)
                {
                    if (ma.ID == userId && ma.OrgUnit.ID == orgID)
                    {
                        mitarbeiterAlias.Remove(ma);
                        return;
                    }
                }
            }
            else
            {
                // Removes the first employee with this ID and then every alias entry of the user,
                // whatever their unit.
                foreach (Mitarbeiter ma in mitarbeiter)
                {
                    if (ma.ID == userId)
                    {
                        mitarbeiter.Remove(ma);
                        break;
                    }
                }
                // Matches are collected first because removing from a list inside its own foreach
                // throws on the next step; each inner loop below breaks right after its Remove for
                // the same reason.
                List<Mitarbeiter> removableMA = new List<Mitarbeiter>();
                foreach (Mitarbeiter ma in mitarbeiterAlias)
                {
                    if (ma.ID == userId)
                    {
                        removableMA.Add(ma);
                    }
                }
                foreach (Mitarbeiter removableMaItm in removableMA)
                {
                    foreach (Mitarbeiter ma in mitarbeiterAlias)
                    {
                        if (removableMaItm.Equals(ma))
                        {
                            mitarbeiterAlias.Remove(ma);
                            break;
                        }
                    }
                }
            };
        }

        #endregion

       /// <summary>
       /// Keyed by user ID and then by date, each holding that day's list of
       /// ZeiterfassungZeitstempel.
       /// </summary>
       public Dictionary<UInt64, Dictionary<DateTime, List<ZeiterfassungZeitstempel>>> ZeitstempelDesTagesDesMitarbeiters
        {
            get { return zeitstempelDesTagesDesMitarbeiters; }
            set { zeitstempelDesTagesDesMitarbeiters = value; }
        }
        private Dictionary<UInt64, Dictionary<DateTime, List<ZeiterfassungZeitstempel>>> zeitstempelDesTagesDesMitarbeiters = new Dictionary<ulong, Dictionary<DateTime, List<ZeiterfassungZeitstempel>>>();
        /// <summary>
        /// Forwards to the static User.globalSortBy, so a change affects all User objects, not only
        /// this cache.
        /// </summary>
        public MitarbeiterSortEnum GlobalSortBy
        {
            get { return Evrolor.Zeiterfassung.Data.User.globalSortBy; }
            set { Evrolor.Zeiterfassung.Data.User.globalSortBy = value; }
        }

        /// <summary>
        /// An empty, missing or unparsable start date leaves GlobalStartDatum null and
        /// FrueherPeriodAnzeigen true; with a valid date the flag is false only when the second
        /// parameter is exactly "0", so "1" or null both give true.
        /// </summary>
        private void SetGlobalStartDatum()
        {
            String EuGD = Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.GlobalStartDatum.Description(), true);
            // The initial value is only a placeholder for TryParse's out argument and is used only
            // when parsing succeeds.
            DateTime TryEuGD = DateTime.Now;
            if ((EuGD != null) && (EuGD != "") && DateTime.TryParse(EuGD, out TryEuGD))
            {
                instance.GlobalStartDatum = TryEuGD;
            }
            else
            {
                instance.GlobalStartDatum = null;
            }
            if (instance.GlobalStartDatum.HasValue)
            {
                if (Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.FrueherPeriodAnzeigen.Description(), true) != "0")
                {
                    instance.FrueherPeriodAnzeigen = true;
                }
                else
                {
                    instance.FrueherPeriodAnzeigen = false;
                }
            }
            else
            {
                instance.FrueherPeriodAnzeigen = true;
            }
        }
        /// <summary>
        /// Per-employee settings keyed by user ID; me_lock is the object that
        /// CacheUpdate_Mitarbeiter locks around its removal.
        /// </summary>
        public Dictionary<UInt64, MitarbeiterEinstellungen> EinstellungenDesMitarbeiters { get; set; } = new Dictionary<UInt64, MitarbeiterEinstellungen>();
        public object me_lock = new object();

        #region cacheUpdate
        public DateTime? GlobalStartDatum;
        public void CacheUpdate_Mitarbeiter(UInt64 userId)
        {
            lock (me_lock)
            {
                if (EinstellungenDesMitarbeiters.ContainsKey(userId))
                {
                    EinstellungenDesMitarbeiters.Remove(userId);
                }
            }
        }
        /// <summary>
        /// Drops the unit's entry if present and then clears the settings of every employee rather
        /// than only those of the unit's members.
        /// </summary>
        public void CacheUpdate_Unit(Int32 unitId)
        {
            if (OrgUnitsCache.Any(o => o.ID == unitId))
            {
                OrgUnitsCache.Remove(OrgUnitsCache.Find(o => o.ID == unitId));
            }
            EinstellungenDesMitarbeiters.Clear();
        }

        /// <summary>
        /// Setting null makes the next GlobaleEinstellungen read reload the settings from the
        /// service.
        /// </summary>
        public void CacheUpdate_Globale()
        {
            GlobaleEinstellungen = null;
            EinstellungenDesMitarbeiters.Clear();
        }

        public List<EvroLor.UserManagement.OrganisationalUnit> OrgUnitsCache = new List<EvroLor.UserManagement.OrganisationalUnit>();
        #endregion
        #endregion
        /// <summary>
        /// Each cache instance creates its own manager, so after ResetGlobalCache the new instance
        /// starts with fresh worker flags.
        /// </summary>
        public GlobalBackgroundWorkersManager globalWorkers = new GlobalBackgroundWorkersManager();
        public List<KeyValuePair<EvroLor.Utils.CalendarEntry, EvroLor.Utils.CalendarEntry>> TemporarySavedEntry = new List<KeyValuePair<EvroLor.Utils.CalendarEntry, EvroLor.Utils.CalendarEntry>>();
    }
}
