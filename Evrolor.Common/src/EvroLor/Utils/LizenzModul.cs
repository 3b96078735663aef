using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// A module of a product in a licence, with its users and how long it is valid.
    /// </summary>
    public class LizenzModul
    {
        public ProduktList Product { get; set; }

        public ModulList Modul { get; set; }

        public int ActiveUsers { get; set; }

        public int PasiveUsers { get; set; }

        public bool ValidityAlways { get; set; }

        public DateTime ValidityLimit { get; set; }

        /// <summary>
        /// When the licence of this module was made; DateTime.MinValue when the licence names none.
        /// </summary>
        public DateTime CreateLicensDatelse { get; set; }

        /// <summary>
        /// The kind of licence as the licence names it (LicenseTypes description, e.g. "Demo").
        /// </summary>
        public string LicenseTypeString { get; set; }
    }
}
