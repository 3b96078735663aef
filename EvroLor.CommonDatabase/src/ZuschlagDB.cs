
namespace EvroLor.CommonDatabase
{
    /// <summary>
    /// The surcharge rates (TimeZuschlag); the members are in ZuschlagDB.Einstellungen.cs.
    /// </summary>
    public partial class ZuschlagDB : Evrolor.CommonDatabase.BaseDB
    {
        public ZuschlagDB()
        {
        }
    }
}
