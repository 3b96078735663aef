using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Logic.Service;
using EvroLor.AbsenceManagement;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Licence;
using User = Evrolor.Zeiterfassung.Data.User;

namespace Evrolor.Zeiterfassung.Logic
{
    /// <summary>
    /// The time-tracking logic of the program: time stamps and working days, the month closing
    /// and overtime account, settings, surcharges, customers, projects and activity types. One
    /// instance serves the program; SuiteInstanceManager gives it the connection and the user
    /// manager.
    /// </summary>
    public partial class SingletonBusinessFacade : AbstractBusinessFacade
    {
        private static readonly object syncRoot = new Object();

        private static volatile SingletonBusinessFacade instance;

        private const string SQL_SELECT_MAX_ARBEITSZEIT = "SELECT weekDayID, workTime FROM UserWorkDay WHERE userID = @USER_ID AND aktiv = 1 AND geloescht = 0 AND contextTyp = 9 ORDER BY weekDayID";

        private SingletonBusinessFacade()
        {
        }

        public static SingletonBusinessFacade Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SingletonBusinessFacade();
                        }
                    }
                }
                return instance;
            }
        }

        #region Lizenz

        public bool IsZeiterfassungAktiviert()
        {
            return LicensManager.ActiveLicense.IsZeiterfassungAktiviert();
        }

        /// <summary>
        /// Projects come with the time-tracking licence; it has no module of their own.
        /// </summary>
        public bool IsZEProjectsAktiviert()
        {
            return LicensManager.ActiveLicense.IsZeiterfassungAktiviert();
        }

        /// <summary>
        /// Activity types come with the time-tracking licence; it has no module of their own.
        /// </summary>
        public bool IsZETypesAktiviert()
        {
            return LicensManager.ActiveLicense.IsZeiterfassungAktiviert();
        }

        #endregion

        #region Cache

        /// <summary>
        /// The employee's settings changed: they are read again when next needed.
        /// </summary>
        public void CacheUpdate_Mitarbeiter(ulong userId)
        {
            GlobalCache.Instance.MitarbeiterEntfernen(userId);
            MonatsabschlussDB.SaldoAlsVeraltetMarkieren(userId);
        }

        public void CacheUpdate_Unit(int unitId)
        {
            GlobalCache.Instance.AbteilungEntfernen(unitId);
        }

        public void CacheUpdate_Globale()
        {
            GlobalCache.Instance.Leeren();
        }

        public void DeleteKurzPausenCache()
        {
            GlobalCache.Instance.KurzPausenEntfernen();
        }

        #endregion

        #region Mitarbeiter

        /// <summary>
        /// The user as the time tracking sees it; the flags are those of the user manager's
        /// GetUser (exclusions, region, deputies, Windows SID, bypass its cache).
        /// </summary>
        public User GetUserByID(ulong userId, bool getExclusion, bool getRegion, bool getDeputy, bool getNTSID, bool isWithoutCache)
        {
            AbsenceUser user = MitarbeiterDB.GetUser(userId, getExclusion, getRegion, getDeputy, getNTSID, isWithoutCache);
            return user != null ? Evrolor.Zeiterfassung.Database.AbsenceManagementConversions.ToZeiterfassungUser(user) : null;
        }

        public User GetUserByID(long userId, bool isWithoutCache)
        {
            return GetUserByID((ulong)userId, false, false, false, false, isWithoutCache);
        }

        public List<Mitarbeiter> ErmittleMitarbeiter()
        {
            return MitarbeiterDB.ErmittleMitarbeiter();
        }

        /// <summary>
        /// The visible users time tracking is switched on for, with their period of employment.
        /// </summary>
        public List<LoginUser> GetLoginUsersForZE()
        {
            List<LoginUser> result = new List<LoginUser>();
            foreach (AbsenceUser user in AbteilungDB.GetUserList(1))
            {
                if (user.ID == 0 || !user.Visible || result.Any(u => u.UserId == user.ID))
                {
                    continue;
                }
                MitarbeiterEinstellungen me = GlobalCache.Instance.GetMitarbeiterEinstellungen(user.ID, user.OrgUnit != null ? user.OrgUnit.ID : 0);
                if (!me.ZeiterfassungAktiv)
                {
                    continue;
                }
                result.Add(new LoginUser
                {
                    UserId = user.ID,
                    FullName = (user.FirstName + " " + user.SurName).Trim(),
                    EntryDate = user.EntryDate,
                    retirementDate = user.RetirementDate.Year > 1900 ? user.RetirementDate : DateTime.MaxValue
                });
            }
            return result;
        }

        /// <summary>
        /// The unit with its parent unit (the root, id 0, has none).
        /// </summary>
        public EvroLor.UserManagement.OrganisationalUnit GetOrganisationalUnitFromTree(int orgUnitId)
        {
            EvroLor.UserManagement.OrganisationalUnit unit = (UM4Manager ?? SingletoneUM.Instance.am).GetOrganisationalUnitByID(orgUnitId);
            if (unit == null)
            {
                return null;
            }
            EvroLor.UserManagement.OrganisationalUnit result = new EvroLor.UserManagement.OrganisationalUnit { ID = unit.ID, Name = unit.Name, Parent = unit.Parent };
            if (result.Parent == null && orgUnitId != 0)
            {
                int parentId = AbteilungDB.GetParentOrganisationalUnitID(orgUnitId);
                if (parentId >= 0)
                {
                    result.Parent = (UM4Manager ?? SingletoneUM.Instance.am).GetOrganisationalUnitByID(parentId)
                        ?? new EvroLor.UserManagement.OrganisationalUnit { ID = parentId };
                }
            }
            return result;
        }

        public bool IstSchichtbetriebAmTag(DateTime tagesdatum, Mitarbeiter mitarbeiter)
        {
            return Tagesrechner.IstSchichtbetrieb(mitarbeiter, tagesdatum);
        }

        /// <summary>
        /// The maximum working time per weekday the user has, in hours.
        /// </summary>
        public List<KeyValuePair<WorkWeekDay, double>> GetMaxArbeitsZeit(ulong userId)
        {
            SqlCommand cmd = DbBefehl.Command(SQL_SELECT_MAX_ARBEITSZEIT);
            cmd.Parameters.Add("@USER_ID", SqlDbType.BigInt).Value = (long)userId;
            return DbBefehl.Read(cmd, "FehlerDb-GetMaxArbeitsZeit", r =>
                new KeyValuePair<WorkWeekDay, double>((WorkWeekDay)Convert.ToInt32(r["weekDayID"]), (int)r["workTime"] / 60.0));
        }

        /// <summary>
        /// The leave the user has left in the year of monat, counted up to the month's end; null
        /// when the vacation year can't be read.
        /// </summary>
        public decimal? GetRemainingLeaveOfUserInDays(User user, DateTime monat)
        {
            DateTime monatsende = new DateTime(monat.Year, monat.Month, 1).AddMonths(1).AddDays(-1);
            VacationYearStatistics stats = MitarbeiterDB.GetVacationYearStatisticsForUserWithID(user.ID, monat.Year, monatsende);
            return stats != null ? stats.LeaveRemaining : (decimal?)null;
        }

        #endregion
    }
}
