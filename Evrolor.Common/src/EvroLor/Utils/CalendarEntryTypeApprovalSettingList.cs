/*
 * A named list of per-type approval settings that adds no members to List.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class CalendarEntryTypeApprovalSettingList : List<CalendarEntryTypeApprovalSetting>
    {
    }
}
