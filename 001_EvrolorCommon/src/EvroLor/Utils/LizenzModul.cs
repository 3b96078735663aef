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
    }
}
