/*
 * Answers permission checks through static calls. The two HatRecht overloads take a right either
 * as a UM4Right or as a string and ask RechteDB, optionally for a given user ID, while
 * Hat_ZE_Recht asks the business facade singleton.
 */
using System.Security.Principal;
using System.Windows;

using EvroLor.CommonDatabase;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Common;

namespace QuavaTor.Businnes.Service
{
    public class RechteService
    {
        public static bool HatRecht(UM4Right recht, ulong? userid = null)
        {
            bool retVal = false;

            // Both branches pass the same value, because a null userid is passed on as null. What
            // a missing user means is decided inside RechteDB.
            if (userid != null)
                retVal = RechteDB.HatRecht(recht, userid);
            else
                retVal = RechteDB.HatRecht(recht, null);

            return retVal;
        }

        public static bool HatRecht(string recht, ulong? userid = null)
        {
            bool retVal = false;

            if (userid != null)
                retVal = RechteDB.HatRecht(recht, userid);
            else
                retVal = RechteDB.HatRecht(recht, null);

            return retVal;
        }

        public static bool Hat_ZE_Recht(string recht)
        {
            return SingletonBusinessFacade.Instance.Hat_ZE_Recht(recht); 
        }

    }//class
}//namespace
