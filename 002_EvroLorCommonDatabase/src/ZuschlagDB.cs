using Evrolor.Common.Objects.Users;

namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// Adds no members; all database access comes from the inherited BaseDB.
    /// </summary>
    public class ZuschlagDB : Evrolor.CommonDatabase.BaseDB
    {
        public ZuschlagDB()
        {
        }
    }
}
