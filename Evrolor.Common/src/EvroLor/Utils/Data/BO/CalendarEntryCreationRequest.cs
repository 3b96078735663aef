using System.Collections.Generic;

namespace EvroLor.Utils.Data.BO
{
    /// <summary>
    /// An entry to create, with the colliding entries that are adjusted along with it.
    /// </summary>
    public class CalendarEntryCreationRequest
    {
        public CalendarEntry CreationEntry { get; set; }

        public List<CalendarEntryCollision> AdjustedCollidingEntries { get; set; }
    }
}
