using Evrolor.Zeiterfassung.Data;

namespace Evrolor.Common
{
    /// <summary>
    /// The left header of a row of the calendar grid. A row of an employee carries the
    /// employee's id as ContextId.
    /// </summary>
    public class FlexGrid_LeftHeader
    {
        private readonly bool istMitarbeiter;

        public ulong ContextId { get; }

        public FlexGrid_LeftHeader(Mitarbeiter mitarbeiter)
        {
            istMitarbeiter = true;
            ContextId = mitarbeiter.ID;
        }

        public bool IsMitarbeiter()
        {
            return istMitarbeiter;
        }
    }
}
