using System;

namespace Evrolor.Common.Core
{
    /// <summary>
    /// A time profile linked to a group: the shift that the group's members work while the link
    /// is valid.
    /// </summary>
    public class Schicht : Zeitprofil, IGruppenKontext
    {
        public ulong Id { get; set; }

        public ulong GruppeId { get; set; }

        public string GruppeName { get; set; }

        public int GruppeAnzahlMitarbeiter { get; set; }

        public GruppenTyp GruppeTyp { get; set; }

        public DateTimeOffset GueltigVon { get; set; }

        public DateTimeOffset? GueltigBis { get; set; }

        public int? vFarbe { get; set; }

        public int? hFarbe { get; set; }

        public int VersatzAmEnde { get; set; }

        public int Prioritaet { get; set; }

        public Schicht()
        {
        }

        public Schicht(Zeitprofil zeitprofil) : base(zeitprofil)
        {
        }
    }
}
