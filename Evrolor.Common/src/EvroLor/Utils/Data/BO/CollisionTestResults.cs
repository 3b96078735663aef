using System.Collections.Generic;

namespace EvroLor.Utils.Data.BO
{
    /// <summary>
    /// What the collision test of a requested entry found: the colliding entries with their level
    /// and whether the request may adjust them (EvaluateWarningLevel offers "resolve" only then).
    /// </summary>
    public class CollisionTestResults
    {
        public List<CalendarEntryCollision> EntryCollisions { get; } = new List<CalendarEntryCollision>();

        public bool MayAdjustCollision { get; set; }
    }

    /// <summary>
    /// One existing entry that collides with a requested one, and how hard the collision is.
    /// </summary>
    public class CalendarEntryCollision
    {
        public CalendarEntry CollidedEntry { get; set; }

        public EntryCreationWarningLevel CollisionLevel { get; set; }
    }
}
