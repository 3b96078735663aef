using Evrolor.Common.Core;

namespace EvroLor.Utils
{
    /// <summary>
    /// The time profile of a group as a shift of the day.
    /// </summary>
    public class GruppenZeitprofil : Schicht
    {
        public GruppenZeitprofil(Zeitprofil zeitprofil) : base(zeitprofil)
        {
        }
    }
}
