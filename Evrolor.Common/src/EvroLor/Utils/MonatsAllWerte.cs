/*
 * Holds a user's month values with no logic of its own; every member is a settable property.
 * Working times are TimeSpans. MitarbeiterAbschluss takes UeberstundenUebertrag plus NachEntnahme
 * as the total before capping and StandardkontoAktuell as the closed value, showing their
 * difference as the cut-off rest.
 */
using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// The time-tracking values of a user's month: working time against target, the overtime
    /// account (hours) and the surcharges.
    /// </summary>
    public class MonatsAllWerte
    {
        public TimeSpan SollArbeitszeit { get; set; }

        public TimeSpan Arbeitszeit { get; set; }

        public TimeSpan DiffArbeitszeit { get; set; }

        public DateTime? AbgeschlossenAm { get; set; }

        public string Kommentar { get; set; }

        /// <summary>
        /// These account values are hours; MitarbeiterAbschluss turns them into TimeSpans with
        /// TimeSpan.FromHours for display.
        /// </summary>
        public double UeberstundenUebertrag { get; set; }
        public double UeberstundenGenommen { get; set; }
        public double UeberstundenAusbezahlt { get; set; }
        public double UberstundenGutSchrift { get; set; }
        public double UeberstundenReduzierung { get; set; }
        public double Verfallen { get; set; }
        public double Verfall_KontoMax { get; set; }
        public double Gekappt { get; set; }
        public double NachEntnahme { get; set; }
        public double StandardkontoAktuell { get; set; }

        public double ZuschlageZahlungTax { get; set; }
        public double ZuschlageZahlungTaxFree { get; set; }
        public double UeberstundenAusZuschlageTax { get; set; }
        public double UeberstundenAusZuschlageTaxFree { get; set; }

        public ZuschlagWerte ZuschlagWerte { get; set; }
    }
}
