/*
 * Passes reads and writes of global parameters straight to the AbsenceManager held by
 * SingletoneUM. The first call therefore also creates that manager, using the connection string
 * set at that moment.
 */
using EvroLor.AbsenceManagement;
using EvroLor.Utils;


namespace EvroLor.CommonDatabase
{
    public class SQLResourcesDB
    {
        public static string GetGlobalParameter(string parametar, bool withCache = true)
        {
            return SingletoneUM.Instance.am.GetGlobalParameter(parametar, withCache);
        }
        public static bool SetGlobalParameter(string key, string value)
        {
            return SingletoneUM.Instance.am.SetGlobalParameter(key, value);
        }
    }
}
