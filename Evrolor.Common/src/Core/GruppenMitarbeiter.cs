/*
 * Joins an employee's data with one group link, so a single object serves as a Mitarbeiter and as
 * an IGruppenKontext.
 */
using System;
using Evrolor.Zeiterfassung.Data;

namespace Evrolor.Common.Core
{
    /// <summary>
    /// An employee linked to a group, with the link's validity, colours and priority.
    /// </summary>
    public class GruppenMitarbeiter : Mitarbeiter, IGruppenKontext
    {
        public ulong Id { get; set; }

        public ulong GruppeId { get; set; }

        public GruppenTyp GruppeTyp { get; set; }

        public DateTimeOffset GueltigVon { get; set; }

        public DateTimeOffset? GueltigBis { get; set; }

        public bool Aktiv { get; set; }

        public int? vFarbe { get; set; }

        public int? hFarbe { get; set; }

        public int VersatzAmEnde { get; set; }

        public int Prioritaet { get; set; }

        public GruppenMitarbeiter()
        {
        }

        /// <summary>
        /// Only the employee part comes from the argument; the link fields keep their defaults (Ids
        /// 0, GruppeTyp Unbestimmt, Aktiv false, GueltigBis null) until they are set.
        /// </summary>
        public GruppenMitarbeiter(Mitarbeiter mitarbeiter) : base(mitarbeiter)
        {
        }
    }
}
