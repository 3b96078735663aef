using System.Data.SqlClient;
using EvroLor.CommonDatabase;

namespace EvroLor.Utils.Data
{
    /// <summary>
    /// Data repairs that belong to a database version and can also be run by hand from the support
    /// settings.
    /// </summary>
    public static class DBUpdate
    {
        public static class Version1300
        {
            private const string SQL_DELETE_AKTIONEN_UNGUELTIGER = "DELETE FROM TimeTableActions WHERE timestampID IN (SELECT timestampID FROM TimeTable WHERE isValid = 0)";

            private const string SQL_DELETE_UNGUELTIGE = "DELETE FROM TimeTable WHERE isValid = 0";

            /// <summary>
            /// Removes the time stamps marked as invalid (isValid = 0) together with the actions
            /// on them; returns how many time stamps were removed.
            /// </summary>
            public static int RemoveTimeTableErrorItems()
            {
                DbBefehl.Execute(DbBefehl.Command(SQL_DELETE_AKTIONEN_UNGUELTIGER), "FehlerDbDeleteZeitstempel", false);
                return (int)DbBefehl.Execute(DbBefehl.Command(SQL_DELETE_UNGUELTIGE), "FehlerDbDeleteZeitstempel", false);
            }
        }
    }
}
