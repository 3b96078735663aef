/*
 * Holds a list of rights, adding nothing to List<Authorisation>.
 */
using System.Collections.Generic;

namespace EvroLor.UserManagement
{
    public class AuthorisationList : List<Authorisation>
    {
    }
}
