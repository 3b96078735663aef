/*
 * A named list of calendar entry types that adds no members to List.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class CalendarEntryTypeList : List<CalendarEntryType>
    {
    }
}
