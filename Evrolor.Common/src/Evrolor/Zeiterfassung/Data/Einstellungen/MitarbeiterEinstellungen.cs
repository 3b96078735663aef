using System;

namespace Evrolor.Zeiterfassung.Data.Einstellungen
{
    /// <summary>
    /// The settings of an employee.
    /// </summary>
    public class MitarbeiterEinstellungen : GemeinsamenEinstellungen
    {
        public bool Jugendlicher { get; set; }

        public bool Mutter { get; set; }

        public bool Sozialversicherungspflicht { get; set; }

        public bool Mindestlohnpflicht { get; set; }

        public bool Kleinstarbeitnehmer { get; set; }

        public bool KeineZeitBuchungen { get; set; }

        public bool KernArbeitszeit_MailSenden { get; set; }

        public bool NettoZeitAktiv { get; set; }

        /// <summary>
        /// Surcharges for this employee; null when nothing is stored.
        /// </summary>
        public bool? ZuschlagAktivMA { get; set; }

        /// <summary>
        /// When the long-term (night) check last ran for the employee.
        /// </summary>
        public DateTimeOffset LetzteLangfristigePruefung { get; set; }

        public MitarbeiterEinstellungen()
        {
        }

        public MitarbeiterEinstellungen(GemeinsamenEinstellungen gemeinsame) : base(gemeinsame)
        {
        }
    }
}
