/*
 * Holds one cell's data: a short label, a day, row and column counts, and the linked shift and
 * group member. Its setters are plain auto-properties.
 */
using System;

namespace Evrolor.Common.Core
{
    public class SchichtZelle : PropertyChangedBase
    {
        public string Kurzbezeichnung { get; set; }

        public DateTime Tag { get; set; }

        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public Schicht Schicht { get; set; }

        public GruppenMitarbeiter GruppenMitarbeiter { get; set; }
    }
}
