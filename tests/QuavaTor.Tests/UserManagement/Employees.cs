using Evrolor.CommonDatabase;
using EvroLor.Utils;

namespace QuavaTor.Tests.UserManagement
{
    /// <summary>
    /// Creates an employee as the program does: an empty user (MitarbeiterDB.AddEmtyUser) in the
    /// top unit, then its data saved through MitarbeiterDB.SetUser.
    /// </summary>
    internal static class Employees
    {
        public static ulong Create(string surname, string password = null, string ntsid = null, bool appVisible = true)
        {
            ulong id = MitarbeiterDB.AddEmtyUser(surname, "Test");
            MitarbeiterDB.SetDefaultUserOrganisationalUnit(id);
            AbsenceUser user = MitarbeiterDB.GetUser(id, false, false, false, false, true);
            user.LoginName = surname.ToLower();
            user.NTSID = ntsid;
            user.AppVisible = appVisible;
            MitarbeiterDB.SetUser(user, password);
            return id;
        }
    }
}
