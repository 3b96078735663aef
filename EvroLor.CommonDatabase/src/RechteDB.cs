/*
 * Answers whether a user holds a given right. With an explicit user id, the user is loaded through
 * MitarbeiterDB. With no id, the check uses the user logged into the AbsenceManager held by
 * SingletoneUM. User id 0 counts as holding every right, with no lookup. The two HatRecht
 * overloads take the same steps; one takes a UM4Right and checks its Description() text, the other
 * takes the right's name as a string.
 */
using Evrolor.CommonDatabase;
using EvroLor.AbsenceManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using System.Data.SqlClient;

namespace EvroLor.CommonDatabase
{
    // UserRights in der Datenbank
    public class RechteDB
    {

        /// <summary>
        /// Any id other than 0 loads the user from the database on every call. With null, the
        /// logged-in user is used, and an ID below 0 leaves the result false.
        /// </summary>
        public static bool HatRecht(Evrolor.Common.Core.UM4Right recht, ulong? userId = null)
        {
            bool ret = false;
            if (userId != null)
            {
                if (userId == 0)
                {
                    ret = true;
                }
                else if (userId > 0)
                {
                    User user = MitarbeiterDB.GetUser(userId.Value,false,false,false,false,false);
                    ret = user.HasAuthorisation(recht.Description());
                }
            }
            else
            {
                AbsenceUser user = SingletoneUM.Instance.am.LoggedUser;
                if (user.ID == 0)
                { // Passwortloser Admin als F4
                    ret = true;
                }
                else if (user.ID > 0)
                {
                    ret = user.HasAuthorisation(recht.Description());
                }
               
            }
            return ret;
        }
        public static bool HatRecht(string recht, ulong? userId = null)
        {
            bool ret = false;
            if (userId != null)
            {
                if (userId == 0)
                {
                    ret = true;
                }
                else if (userId > 0)
                {
                    User user = MitarbeiterDB.GetUser(userId.Value, false, false, false, false, false);
                    ret = user.HasAuthorisation(recht);
                }
            }
            else
            {
                AbsenceUser user = SingletoneUM.Instance.am.LoggedUser;
                if (user.ID == 0)
                { // Passwortloser Admin als F4
                    ret = true;
                }
                else if (user.ID > 0)
                {
                    ret = user.HasAuthorisation(recht);
                }

            }
            return ret;
        }



    }
}
