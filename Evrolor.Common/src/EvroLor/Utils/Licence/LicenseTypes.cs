using System.ComponentModel;

namespace EvroLor.Utils.Licence
{
    /// <summary>
    /// The kinds of licence of a product or module; the description is the text a licence names.
    /// </summary>
    public enum LicenseTypes
    {
        [Description("Nicht aktiviert")]
        NotActive = 0,
        [Description("Demo")]
        Demo,
        [Description("Vollversion")]
        Full
    }
}
