/*
 * Provides database maintenance as static calls, most of which pass straight through to BaseDB,
 * plus a migration of organisational-unit leader assignments. SuiteDBUpdate decides from a stored
 * global parameter whether the migration must run. SuiteUpdate1666 walks the organisational tree
 * from its single root. SuiteUpdate1666Recursiv renumbers and rewrites each unit's leader and
 * member assignments before descending into its sub-units. FindOrgUnit lets the migration start
 * from one unit instead of the root.
 */
using System;
using System.Collections.Generic;

using Evrolor.Common;
using EvroLor.Utils;
using EvroLor.UserManagement;
using EvroLor.CommonDatabase;
using Evrolor.CommonDatabase;
using QuavaTor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Database;
using EvroLor.Utils.Data.BL;
using System.Collections.ObjectModel;

namespace QuavaTor.Businnes.Service
{
    public class DatabaseService
    {
        public static bool TestConnection(string connection)
        {
            return BaseDB.TestConnection(connection);
        }

        public static bool TestConnectionOnlyServer(string server, string user, string password)
        {
            return BaseDB.TestConnectionOnlyServer(server, user, password);
        }

        public static bool? TestStoredProc(string connection)
        {
            return BaseDB.TestStoredProc(connection);
        }

        public static bool NeueDatenbankErstellen(string sqlServer, string datenbank, string userName, string userPasswort, bool demodatenInstallieren)
        {
            return BaseDB.NeueDatenbankErstellen(sqlServer, datenbank, userName, userPasswort, demodatenInstallieren);
        }
        
        public static string BuildConnectionString(string server, string database, string user, string password, bool checkAuthentication = false)
        {
            return BaseDB.BuildConnectionString(server, database, user, password, checkAuthentication);
        }

        public static void setChangesLabel(string key, string language, string newLabel)
        {
            EvroLor.CommonDatabase.LabelHandlerDB.setChangesLabel(key, language, newLabel);
        }

        public static bool IsUserDbOwner(string connection)
        {
            return BaseDB.IsDbOwner(connection);
        }

        public static void SetDbOwnerSA(string connection)
        {
            BaseDB.SetSADBOwner(connection);
        }

        public static string DBSichern()
        {
            return BaseDB.DBSichern();
        }

        public static void AlleEintraegeNeuberechnen()
        {
            BaseDB.AlleEintraegeNeuberechnen();
        }

        public static int GetDBVersion()
        {
            return SingletoneUM4.Instance.am.CheckDBVersion(false);
        }

        public static bool SetDBVersion(int dbVersion)
        {
            return SingletoneUM4.Instance.am.SetDBVersion(dbVersion);
        }

        /// <summary>
        /// Runs the migration when the version recorded before the last update is under 1666; a
        /// missing or non-numeric value counts as 0.
        /// </summary>
        public static void SuiteDBUpdate()
        {
            bool ok = true;
            // Read before the migration, so the value saved afterwards is the version at this
            // start; e.g. a stored 1500 runs the migration, then the current version, say 1700, is
            // saved and later calls skip it.
            int currentDBVersion = SingletoneUM4.Instance.am.CheckDBVersion(false);
            int dbVersionBeforeUpdate;
            if (!int.TryParse(Facade.Instance.GetGlobalParameter("SUITE_DB_VERSION_BEFORE_UPDATE", true), out dbVersionBeforeUpdate))
            {
                dbVersionBeforeUpdate = 0;
            }
            if (dbVersionBeforeUpdate < 1666)
            {
                ok = SuiteUpdate1666(0);
            }
            // On failure the parameter is left unchanged, so the migration is tried again on the
            // next call.
            if (ok)
            {
                AppLogManager.Info("SuiteDBUpdate OK");
                Facade.Instance.SetGlobalParameter("SUITE_DB_VERSION_BEFORE_UPDATE", currentDBVersion.ToString());
            }
            else
            {
                AppLogManager.Info("SuiteDBUpdate Fehler");
            }
        }

        /// <summary>
        /// Depth-first search of unit and its descendants, checking each unit before its children;
        /// returns null when no unit has the ID.
        /// </summary>
        private static OrganisationalUnit  FindOrgUnit(OrganisationalUnit unit, int unitId)
        {
            OrganisationalUnit foundUnit = null;
            if (unit.ID == unitId)
            {
                foundUnit = unit;
            }
            else
            {
                foreach (OrganisationalUnit subUnit in unit.OrganisationalUnits)
                {
                    foundUnit = FindOrgUnit(subUnit, unitId);
                    if (foundUnit != null)
                    {
                        break;
                    }
                }
            }
            return foundUnit;
        }

        /// <summary>
        /// Works only when exactly one top-level unit comes back; any other count, or any
        /// exception, is logged and returns false. unitId 0 means the whole tree, while an ID that
        /// is not found makes the walk do nothing but still returns true.
        /// </summary>
        public static bool SuiteUpdate1666(int unitId)
        {
            bool retVal = true;
            try
            {
                List<OrganisationalUnit> lstOrgUnit = SingletoneUM4.Instance.am.GetOrganisationalUnitList();
                if (lstOrgUnit != null && lstOrgUnit.Count == 1)
                {
                    if (unitId == 0)
                    {
                        SuiteUpdate1666Recursiv(lstOrgUnit[0]);
                    }
                    else
                    {
                        SuiteUpdate1666Recursiv(FindOrgUnit(lstOrgUnit[0], unitId));
                    }
                }
                else
                {
                    AppLogManager.Important("List of OrgUnit Fehler");
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                retVal = false;
            }
            return retVal;
        }

        private static void SuiteUpdate1666Recursiv(OrganisationalUnit unit)
        {
            if (unit == null)
            {
                return;
            }
            // Priorities are renumbered 1..n in the order the list arrives, so three users get 1,
            // 2 and 3; DeleteOnlyPriority runs for the unit before the users are written again.
            ObservableCollection<UserLevelAssignmentVM>  aloList = Facade.Instance.GetLeadersUserForOrgUnit(unit.ID, true);
            int level = 1;
            foreach (var vm in aloList)
            {
                vm.Priority = level;
                level++;
            }
            Facade.Instance.DeleteOnlyPriority(unit.ID);
            foreach (var vm in aloList)
            {
                // Users assigned to this unit become leaders: one whose own unit is elsewhere is
                // marked Stell, and a Stell user who belongs here becomes Service. Everyone else
                // in the list is written as Sub with no level, keeping the priority counted above.
                if (vm.ZugewiesenAbteilungId == unit.ID)
                {
                    if (vm.User.OrgUnit.ID != unit.ID)
                    {
                        vm.User.UserType = UnitUserType.Stell;
                    }
                    else
                    {
                        if (vm.User.UserType == UnitUserType.Stell)
                        {
                            vm.User.UserType = UnitUserType.Service;
                        }
                    }
                    Facade.Instance.SetUserOrganisationalUnit(vm.User.ID, unit.ID, vm.User.UserType, (int)UnitLevelType.Leader, vm.Priority, false);
                }
                else
                {
                    Facade.Instance.SetUserOrganisationalUnit(vm.User.ID, unit.ID, UnitUserType.Sub, (int)UnitLevelType.None, vm.Priority, false);
                }
            }
            // Children are processed after their parent, so the whole subtree below the starting
            // unit is rewritten.
            foreach (OrganisationalUnit subUnit in unit.OrganisationalUnits)
            {
                SuiteUpdate1666Recursiv(subUnit);
            }
        }
    }
}
