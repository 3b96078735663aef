/*
 * Passes authorisation lookups straight through to SingletoneUM.Instance.am and does no database
 * work of its own here.
 */
using Evrolor.CommonDatabase;
using EvroLor.UserManagement;

namespace EvroLor.CommonDatabase
{
    public class AuthorisationDB : BaseDB
    {
        public static AuthorisationList GetRightsList()
        {
            var ok = new AuthorisationList();
            return SingletoneUM.Instance.am.GetRightsList();
        }
        public static AuthorisationList GetOrgUnitAuthorisation(EvroLor.UserManagement.OrganisationalUnit unit, int konst, bool inheritance = true)
        {
            // The fourth argument is always false. Callers choose only unit, konst and
            // inheritance, and inheritance defaults to true.
            return SingletoneUM.Instance.am.GetOrgUnitAuthorisation(unit, konst, inheritance, false);
        }


    }
}
