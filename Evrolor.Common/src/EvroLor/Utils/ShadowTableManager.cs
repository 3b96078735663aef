using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// The settings of the shadow table of precalculated work days: whether it is used and
    /// which period it covers.
    /// </summary>
    public static class ShadowTableManager
    {
        public static bool IsShadowTabelleAktiviert { get; set; }

        public static bool ShadowTabelleIsOFF { get; set; }

        public static DateTime ShadowTabelleStartDate { get; set; }

        public static DateTime ShadowTabelleEndDate { get; set; }

        public static int anzahlMonateInShadowTabelle { get; set; }
    }
}
