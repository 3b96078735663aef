/*
 * Gives lists of calendar dates their own type, with no added members.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class CalendarDateList : List<CalendarDate>
    {
    }
}
