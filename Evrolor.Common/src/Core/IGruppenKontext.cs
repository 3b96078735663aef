using System;

namespace Evrolor.Common.Core
{
    /// <summary>
    /// The link of a context (employee or time profile) to a group, valid from GueltigVon to
    /// GueltigBis (open when null).
    /// </summary>
    public interface IGruppenKontext : IKontext
    {
        ulong Id { get; set; }

        ulong GruppeId { get; set; }

        GruppenTyp GruppeTyp { get; set; }

        DateTimeOffset GueltigVon { get; set; }

        DateTimeOffset? GueltigBis { get; set; }

        bool Aktiv { get; set; }

        int? vFarbe { get; set; }

        int? hFarbe { get; set; }

        int VersatzAmEnde { get; set; }

        int Prioritaet { get; set; }
    }
}
