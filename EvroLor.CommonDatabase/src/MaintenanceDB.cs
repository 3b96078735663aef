using System.Collections.Generic;
using SystemException = Evrolor.Zeiterfassung.Data.Exceptions.SystemException;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Upkeep of the database.
    /// </summary>
    public class MaintenanceDB : Evrolor.CommonDatabase.BaseDB
    {
        private const string SQL_SELECT_TABELLEN = "SELECT name FROM sys.tables";

        private const string SQL_INDEXES_REBUILD = "ALTER INDEX ALL ON [dbo].[{0}] REBUILD";

        /// <summary>
        /// Rebuilds every index of every table, whatever its fragmentation. False when that failed
        /// (the error is logged).
        /// </summary>
        public static bool IndexesRebuild()
        {
            try
            {
                List<string> tabellen = DbBefehl.Read(DbBefehl.Command(SQL_SELECT_TABELLEN), "FehlerDbIndexesRebuild", r => (string)r["name"]);
                foreach (string tabelle in tabellen)
                {
                    DbBefehl.Execute(DbBefehl.Command(string.Format(SQL_INDEXES_REBUILD, tabelle.Replace("]", "]]"))), "FehlerDbIndexesRebuild", false);
                }
                return true;
            }
            catch (SystemException)
            {
                return false;
            }
        }
    }
}
