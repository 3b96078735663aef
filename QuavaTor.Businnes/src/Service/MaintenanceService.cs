/*
 * Asks MaintenanceDB to rebuild the database indexes and returns its success flag.
 */
using EvroLor.CommonDatabase;

namespace QuavaTor.Businnes.Service
{
    public class MaintenanceService
    {
        public static bool IndexesRebuild()
        {
            return MaintenanceDB.IndexesRebuild();
        }
    }
}
