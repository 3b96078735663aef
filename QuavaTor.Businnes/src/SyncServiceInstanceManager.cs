/*
 * Starts the sync service variant. It selects the sync product, stores the connection string and
 * wires the am of SingletoneUM into the facade, the business facade and SingletoneUM4, as the
 * suite startup does. It then runs the am database update and marks the logged user as
 * authenticated. Connection change, login and logoff have no body here; ResetCacheInArbeit is the
 * other entry point and clears the global caches before the facade's entry cache.
 */
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.DAL;
using EvroLor.Utils.Licence;
using QuavaTor.Businnes.Service;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Logic;
using System.Security.Principal;

namespace QuavaTor.Businnes
{
    public static class SyncServiceInstanceManager
    {
        static string connString;
        public static void AppStart(string connectionString)
        {
         
            LizenzService.SetActiveApplication(ProduktList.ZEITERFASSUNG_SYNCSERVICE);
            // A blank string returns right after the product is selected, with nothing stored or
            // wired.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return;
            }
            connString = connectionString;

            connString = connectionString;

            SingletoneDBConnection.Instance.connectionString = connectionString;

            var umTemp = SingletoneUM.Instance;
            var zeLogicTemp = SingletonBusinessFacade.Instance;
            var facadeTemp = Facade.Instance;
            var um4 = SingletoneUM4.Instance;


            facadeTemp.um = umTemp;
            zeLogicTemp.UM4Manager = umTemp.am;

            um4.am = umTemp.am;

            Contect.ConnectionString = connectionString;

            zeLogicTemp.ConnectionString = connectionString;
            umTemp.am.UpdateDatabase(facadeTemp.DbUpdate);

            // No login step runs here; right after the database update the logged user is flagged
            // authenticated directly.
            Facade.Instance.SetAuthenticatedOfLoggedUser(true);

        }

        public static void NewConnectionString()
        {
        }

        public static void NewLogin()
        {
        }

        public static void LogOff()
        {
        }
        

        private static void ResetGlobalCache()
        {
            GlobalCache.ResetGlobalCache();
            Evrolor.Zeiterfassung.Database.DBCache.ResetZEGlobalcacheDB();
            EvroLor.CommonDatabase.DBCache.ResetZEGlobalcacheDB();
            EvroLor.Utils.DBCache.ResetZEGlobalcacheDB();
            AbsenceUserManagerStatic.Refresh();
            GlobalParameterManager.Refresh();
            UserAttributeManagerStatic.Refresh();
            UserSettingsManager.Reset();
            DateListManager.CacheClear();
            Evrolor.Zeiterfassung.Logic.Service.GlobalCache.ResetZEGlobalCache();
        }
        
        public static void ResetCacheInArbeit()
        {
            ResetGlobalCache();
            // Global caches are cleared first, then the facade's entry cache.
            Facade.Instance.ResetAMEntryCache(0);
        }
        
    }
}
