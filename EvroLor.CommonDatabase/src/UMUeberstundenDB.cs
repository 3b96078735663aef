/*
 * Fetches a user's overtime calendar entries for a date range by forwarding to the shared
 * SingletoneUM instance. Any failure is logged and rethrown wrapped in the application's
 * SystemException.
 */
using System;
using System.Data.SqlClient;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data.Exceptions;

namespace EvroLor.CommonDatabase
{
    public class UMUeberstundenDB : BaseDB
    {
      
#region Abwesenheiten via UserManagement
              public static CalendarEntryList GetOvertimeEntriesOfUser(AbsenceUser usr, DateTime startDate, DateTime endDate)
        {
            // This empty list is overwritten by the call's result, and on any exception the method
            // throws, so the initial list itself is never returned.
            CalendarEntryList retEntries = new CalendarEntryList();
            try
            {
                retEntries = SingletoneUM.Instance.am.GetOvertimeEntriesOfUser(
                                                    usr, startDate, endDate, true, true, true);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                throw new Evrolor.Zeiterfassung.Data.Exceptions.SystemException("FehlerDbGetOvertimeEntriesOfUser", ex);
            }
            return retEntries;
        }
        #endregion
    }
}
