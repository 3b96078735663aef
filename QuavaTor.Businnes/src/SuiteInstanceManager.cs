/*
 * Sets up and switches shared state for the time-tracking suite. A connection string is pushed
 * into several static and singleton holders. The am of SingletoneUM is handed to the facade, the
 * business facade and SingletoneUM4, so all three hold the same object. AppStart wires this once
 * and runs the database update chain, while NewConnectionString, LogOff and the login fallback
 * replace the am with an empty instance built from the stored connString and repeat the handoff.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes.Service;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Data;
using System.Security.Principal;
using EvroLor.Utils.Licence;
using EvroLor.Utils;
using EvroLor.Utils.Data.DAL;

namespace QuavaTor.Businnes
{
    public static class SuiteInstanceManager
    {
        /// <summary>
        /// AppStart sets this only for non-blank input, NewConnectionString sets it as given, and
        /// ResetConnString nulls it.
        /// </summary>
        static string connString;
        public static void AppStart(string connectionString)
        {
            
            LizenzService.SetActiveApplication(ProduktList.ZEITERFASSUNG);
            // The active application is set even without a connection string; a blank string
            // leaves connString and all wiring untouched.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
               return;
            }
            connString = connectionString;

            // The database connection singleton receives the string before the other instances are
            // read below.
            SingletoneDBConnection.Instance.connectionString = connectionString;
            var umTemp = SingletoneUM.Instance;
            var zeLogicTemp = SingletonBusinessFacade.Instance;
            var facadeTemp = Facade.Instance;
            var um4 = SingletoneUM4.Instance;


            // Whenever the am is replaced later, all three of these assignments are repeated, as
            // the other methods here do.
            facadeTemp.um = umTemp;
            zeLogicTemp.UM4Manager = umTemp.am;
            um4.am = umTemp.am;
            
            Contect.ConnectionString = connectionString;

            zeLogicTemp.ConnectionString = connectionString;
            // The am database update runs first, then the suite update, then version info is
            // saved, and only then is the database info recorded.
            umTemp.am.UpdateDatabase(facadeTemp.DbUpdate);
            Facade.Instance.SuiteDBUpdate();
            facadeTemp.SaveNewVersionInfo();


          facadeTemp.SetDBInfo(connectionString);
        }

        public static void NewConnectionString(string connectionString)
        {
            connString = connectionString;
            // Caches and the logged-in state are cleared first; after that the same handoff and
            // update chain as AppStart runs against the new string.
            ResetGlobalCache();
            AppLogManager.ResetToLogOut();

            Facade.Instance.ResetLicense();
            
            var emptySingeltoneUm = SingletoneUM.Instance;
            SingletoneUM.SetEmptyAmInstance( connectionString);
            Facade.Instance.um = SingletoneUM.Instance;
            SingletonBusinessFacade.Instance.UM4Manager = SingletoneUM.Instance.am;
            SingletoneUM4.Instance.am = SingletoneUM.Instance.am;
            Contect.ConnectionString = connectionString;
            SingletonBusinessFacade.Instance.ConnectionString = connectionString;
            SingletoneDBConnection.Instance.connectionString = connectionString;
            SingletoneUM.Instance.am.UpdateDatabase( Facade.Instance.DbUpdate);
            
            
            Facade.Instance.SuiteDBUpdate();
            Facade.Instance.SaveNewVersionInfo();
            Facade.Instance.SetDBInfo(connectionString);
        }
        public static void ResetGlobalCache()
        {            
            AbsenceUserManagerStatic.Refresh();
            GlobalParameterManager.Refresh();
            UserAttributeManagerStatic.Refresh();
            UserSettingsManager.Reset();
            DateListManager.CacheClear();
            GlobalCache.ResetGlobalCache();
            Evrolor.Zeiterfassung.Database.DBCache.ResetZEGlobalcacheDB();
            EvroLor.CommonDatabase.DBCache.ResetZEGlobalcacheDB();
            EvroLor.Utils.DBCache.ResetZEGlobalcacheDB();
            Evrolor.Zeiterfassung.Logic.Service.GlobalCache.ResetZEGlobalCache();
        }
        public static void ResetAbsenceMenagerCache()        
        {
            
            // Clears the logged user's calendar entry cache, along with its timestamp and start
            // and end bounds, on whichever am the business facade currently holds.
            SingletonBusinessFacade.Instance.UM4Manager.CalEntryOfLoggedUserCache.Clear();
            SingletonBusinessFacade.Instance.UM4Manager.CalEntryOfLoggedUserTimeStamp = null;
            SingletonBusinessFacade.Instance.UM4Manager.startCacheOfLogged = null;
            SingletonBusinessFacade.Instance.UM4Manager.endCacheOfLogged = null;
            
        }

        public static void NewLogin()
        {
        }

        public static void CommandParameterService_Login()
        {
            
            LoginInfo login = null;
            // The SID of the current Windows user is the login key; a blank value skips the login
            // attempt.
            var ntsid = WindowsIdentity.GetCurrent().User.Value.ToString();
            if (!string.IsNullOrWhiteSpace(ntsid))
            {
                login = Facade.Instance.LoginWithNTSID(ntsid);
            }
            // If no login results, the empty-instance handoff runs. In both cases
            // CommandParameterService then takes its absence manager from the facade.
            if (login == null)
            {
                SingletoneUM.SetEmptyAmInstance(connString);
                Facade.Instance.um = SingletoneUM.Instance;
                SingletonBusinessFacade.Instance.UM4Manager = SingletoneUM.Instance.am;
                SingletoneUM4.Instance.am = SingletoneUM.Instance.am;
            }
            CommandParameterService.absenceManager = Facade.Instance.um.am;
        }

        public static void LogOff()
        {

            // The same handoff as the failed-login path, preceded by clearing caches and the
            // logged-in state.
            ResetGlobalCache();
            AppLogManager.ResetToLogOut();
            SingletoneUM.SetEmptyAmInstance(connString);    
            Facade.Instance.um = SingletoneUM.Instance;
            SingletonBusinessFacade.Instance.UM4Manager = SingletoneUM.Instance.am;
            SingletoneUM4.Instance.am = SingletoneUM.Instance.am;
        }
         
        public static bool IsConnEmpty()
        {
            return string.IsNullOrWhiteSpace(connString);
        }

        public static void ResetConnString()
        {
            connString = null;
        }

    }
}
